namespace BackendLibrary.Backend.PaymentProcessing
{
    /// <summary>
    /// Marks the tasks that talk to the payment processing server.
    /// </summary>
    public interface IPaymentProcessingTask
    {
    }
}
