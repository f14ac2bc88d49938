/*
 * Holds a user's profile as received from the server. Newtonsoft.Json fills it through the
 * constructor marked JsonConstructor, matching JSON property names to parameter names, and the
 * get-only properties keep those values afterwards. ToString joins the fields into one labelled
 * line and formats the tutorial ids through the Display extension.
 */
using System.Collections.Generic;
using Galvetix.Welnotra.FunctionalExtensions;
using Newtonsoft.Json;

namespace Galvetix.Welnotra.Domain.ServerDTOs
{
    public class LoginUserDTO
    {
        public string username { get; }
        public string email { get; }
        public string name { get; }
        public string description { get; }
        public string socials { get; }
        public List<int> tutorials { get; }
        
        [JsonConstructor]
        public LoginUserDTO(string username, string email, string db, string name, 
            string description, string socials, List<int> tutorials)
        {
            this.username = username;
            this.email = email;
            this.name = name;
            this.description = description;
            this.socials = socials;
            this.tutorials = tutorials;
        }

        /// <summary>
        /// String concatenation turns a null field into empty text, leaving only its label.
        /// </summary>
        public override string ToString() =>
            "userName: " + username +
            " email: " + email +
            " name: " + name +
            " description: " + description +
            " socials: " + socials +
            " tutorials " + tutorials.Display();
    }
}
