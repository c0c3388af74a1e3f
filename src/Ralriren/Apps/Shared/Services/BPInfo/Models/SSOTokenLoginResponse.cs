/*
 * Holds a username and password returned by a single sign-on token login. Both start as empty
 * strings.
 */
using System;

namespace Ralriren.Apps.Shared.Services.BPInfo.Models
{
    public class SSOTokenLoginResponse
    {
        public String Username { get; set; }
        public String Password { get; set; }

        public SSOTokenLoginResponse()
        {
            Username = Password = "";
        }
    }
}
