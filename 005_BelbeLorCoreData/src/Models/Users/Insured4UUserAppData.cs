/*
 * Per-user app data: an agent id, roles, and a SubscriptionType flag set, which SubscriptionName
 * maps to one label.
 */
namespace BelbeLor.Core.Data.Models.Users
{
    public class Insured4UUserAppData
    {
        public string AgentId { get; set; }

        public string[] Roles { get; set; }

        public SubscriptionType SubscriptionType { get; set; }

        public string SubscriptionName
        {
            get
            {
                // Checks run in this order and the first set flag wins: VIP, then insured Basic,
                // insured Pro, heirs Basic, heirs Pro. For example, InsuredPro|BelbeLorVip (68)
                // gives VIP.
                if ((SubscriptionType & SubscriptionType.BelbeLorVip) == SubscriptionType.BelbeLorVip)
                {
                    return "VIP";
                }

                if ((SubscriptionType & SubscriptionType.InsuredBasic) == SubscriptionType.InsuredBasic)
                {
                    return "Basic";
                }

                if ((SubscriptionType & SubscriptionType.InsuredPro) == SubscriptionType.InsuredPro)
                {
                    return "Pro";
                }

                if ((SubscriptionType & SubscriptionType.HeirsBasic) == SubscriptionType.HeirsBasic)
                {
                    return "Basic";
                }

                if ((SubscriptionType & SubscriptionType.HeirsPro) == SubscriptionType.HeirsPro)
                {
                    return "Pro";
                }

                // Reached when only trial flags or no flags are set, as with the values 0, 1, 2 or
                // 3.
                return "Trial";
            }
        }
    }
}
