using System;
using UiPath.Studio.Contracts.Entitlements;

namespace UiPath.Studio.Contracts.Features
{
    /// <summary>
    /// The application's feature registry: each feature gets a rule, built with the boolean
    /// syntax below, that decides whether it is available. The host implements it.
    /// </summary>
    public interface IApplicationFeaturesService
    {
        void Register(FeatureId featureId, Func<IBooleanApplicationFeatureBuilder, IBooleanFeatureOrSyntax> rule);
    }

    /// <summary>
    /// The start of a feature's rule.
    /// </summary>
    public interface IBooleanApplicationFeatureBuilder : IBooleanFeatureConditionSyntax
    {
    }

    /// <summary>
    /// A place in a rule where a term goes: a condition, an entitlement, or the negation of the
    /// next term.
    /// </summary>
    public interface IBooleanFeatureConditionSyntax
    {
        IBooleanFeatureOrSyntax Condition(Func<IFeatureConditionBuilder, IFeatureCondition> condition);

        IBooleanFeatureOrSyntax HasEntitlement(EntitlementDefinition entitlement);

        IBooleanFeatureConditionSyntax Not();
    }

    /// <summary>
    /// A rule after a term; Or and And join the next term.
    /// </summary>
    public interface IBooleanFeatureOrSyntax
    {
        IBooleanFeatureConditionSyntax Or();

        IBooleanFeatureConditionSyntax And();
    }

    /// <summary>
    /// The checks a condition is made of.
    /// </summary>
    public interface IFeatureConditionBuilder
    {
        IFeatureCondition HasEntitlement(EntitlementDefinition entitlement);

        IFeatureCondition HasLicenseSku(Func<LicenseSku, bool> predicate, bool skipEntitlementsCheck);

        IFeatureCondition HasProfileKey(Func<string, bool> predicate);
    }

    public interface IFeatureCondition
    {
        /// <summary>
        /// The text shown when the feature is not available because this condition fails.
        /// </summary>
        IFeatureCondition WithNotAvailableReason(Func<string> reason);
    }

    public enum LicenseSku
    {
        None,
        LegacyBusiness,
        LegacyAssisted
    }

    /// <summary>
    /// How far a feature's value can be trusted: a value from the licensing service is trusted.
    /// </summary>
    public enum FeatureResolveState
    {
        Unresolved,
        Trusted
    }

    /// <summary>
    /// A feature's value with how far it can be trusted.
    /// </summary>
    public sealed class PartialFeatureValue<T>
    {
        public PartialFeatureValue(T value, FeatureResolveState state)
        {
            Value = value;
            State = state;
        }

        public T Value { get; }

        public FeatureResolveState State { get; }
    }
}
