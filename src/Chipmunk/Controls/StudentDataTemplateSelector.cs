using Chipmunk.Models;

namespace Chipmunk.Controls
{
    /// <summary>
    /// Picks the row template of a student: one with a remove action when the student may be
    /// removed, one without otherwise.
    /// </summary>
    public class StudentDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate StudentRemovableTemplate { get; set; }
        public DataTemplate StudentNotRemovableTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return ((Student)item).Removable ? StudentRemovableTemplate : StudentNotRemovableTemplate;
        }
    }
}
