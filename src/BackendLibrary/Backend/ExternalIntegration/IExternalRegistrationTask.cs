namespace BackendLibrary.Backend.ExternalIntegration
{
    /// <summary>
    /// Marks the tasks of the external registration flow.
    /// </summary>
    public interface IExternalRegistrationTask
    {
    }
}
