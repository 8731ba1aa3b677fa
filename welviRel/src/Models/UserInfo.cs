/*
 * User profile fields added to BaseEcdObject. FullName is stored separately, not built from the
 * first and last names.
 */
using System;

namespace welviRel.Models
{
    public class UserInfo : BaseEcdObject
    {
        public String FullName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
    }
}
