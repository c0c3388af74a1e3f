/*
 * Forwards long and short alert text to whichever IMessage implementation DependencyService
 * resolves at call time, without displaying anything itself.
 */
namespace Chipmunk.Controls
{
    public class Message : IMessage
    {
        public void LongAlert(string message)
        {
            DependencyService.Get<IMessage>().LongAlert(message);
        }

        public void ShortAlert(string message)
        {
            DependencyService.Get<IMessage>().ShortAlert(message);
        }
    }
}
