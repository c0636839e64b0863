using System.Collections.Generic;
using selmcrmi.Authentication;

namespace CommonUtils
{
    /// <summary>
    /// A user's rights, by policy name (for example "Reporting.ReportOperations").
    /// </summary>
    public class UserRightsPolicy
    {
        private readonly Dictionary<string, Rights> policies = new Dictionary<string, Rights>();

        public void SetRightPolicy(string name, Rights rights)
        {
            policies[name] = rights;
        }

        /// <summary>
        /// The rights on that policy; none where the policy is not given.
        /// </summary>
        public Rights GetRightPolicy(string name)
        {
            Rights rights;
            return policies.TryGetValue(name, out rights) ? rights : Rights.urNone;
        }
    }
}
