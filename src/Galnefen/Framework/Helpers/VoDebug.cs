namespace Galnefen
{
    /// <summary>
    /// Debug helpers of the framework. PrototypeController names it through an alias only, so it
    /// holds nothing yet.
    /// </summary>
    public static class VoDebug
    {
    }
}
