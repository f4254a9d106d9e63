namespace FrogDMG
{
    /// <summary>
    /// Carries a closed encounter to the UI thread.
    /// </summary>
    public delegate void DelegateEncounterArg(object o, EncounterEventArgs eea);

    /// <summary>
    /// Runs a method with no arguments on the UI thread.
    /// </summary>
    public delegate void EmptyDelegate();
}
