namespace Qualerex.MassScheduling.Common
{
    /// <summary>
    /// Which active groups GetRelevantActiveGroups keeps: those whose patient total is greater
    /// than zero, or those whose total is zero.
    /// </summary>
    public enum InactiveGroupState
    {
        GreaterThanZero,
        EqualsZero
    }
}
