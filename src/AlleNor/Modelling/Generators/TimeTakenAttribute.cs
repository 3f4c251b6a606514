namespace AlleNor.Modelling.Generators
{
    /// <summary>
    /// Marks a generator step whose duration is of interest; it carries no data.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Method)]
    public sealed class TimeTakenAttribute : System.Attribute
    {
    }
}
