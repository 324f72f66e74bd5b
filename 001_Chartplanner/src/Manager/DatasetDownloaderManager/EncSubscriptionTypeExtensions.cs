/*
 * Extension methods that map an ENC subscription type to a display label, a publication type and a
 * permit type. Each method switches over the same three enum members and throws ArgumentException
 * for any other value, such as an integer cast to the enum that matches no named member. Callers
 * can chain these straight off a subscription value without any shared state.
 */
using System;
using Chartplanner.GetHoldingsServiceReference;
using Chartplanner.PermitServiceReference;

namespace Chartplanner.Manager.DatasetDownloaderManager
{
    public static class EncSubscriptionTypeExtensions
    {
        public static string FriendlyName(this EncSubscriptionType e)
        {
            switch (e)
            {
                case EncSubscriptionType.Avcs:
                    return "Electronical charts";
                case EncSubscriptionType.Enc:
                case EncSubscriptionType.Unknown:
                    return "ENC";
            }
            // Reached only for values outside the three handled members; the exception message is
            // just the enum's type name.
            throw new ArgumentException(nameof(EncSubscriptionType));
        }

        /// <summary>
        /// Every handled subscription type, including Unknown, yields S63, so the result does not
        /// vary by subscription.
        /// </summary>
        public static PublicationType AssociatedPublicationType(this EncSubscriptionType e)
        {
            switch (e)
            {
                case EncSubscriptionType.Avcs:
                    return PublicationType.S63;
                case EncSubscriptionType.Enc:
                    return PublicationType.S63;
                case EncSubscriptionType.Unknown:
                    return PublicationType.S63;
            }
            throw new ArgumentException(nameof(EncSubscriptionType));
        }

        public static PermitType AssociatedPermitType(this EncSubscriptionType subscriptionType)
        {
            switch (subscriptionType)
            {
                case EncSubscriptionType.Avcs:
                    return PermitType.Avcs;
                case EncSubscriptionType.Enc:
                    return PermitType.Enc;
                // Unknown has no permit type of its own and falls back to the generic S63 permit
                // type.
                case EncSubscriptionType.Unknown:
                    return PermitType.S63;
            }
            // Unlike the other two methods, this message includes the offending value to aid
            // diagnosis.
            throw new ArgumentException($"Cannot determine {nameof(PermitType)} for {nameof(EncSubscriptionType)} {subscriptionType}");
        }
    }
}
