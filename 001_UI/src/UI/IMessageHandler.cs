namespace UI
{
    // ReSharper disable once TypeParameterCanBeVariant
    public interface IMessageHandler<T>
    {
        /// <summary>
        /// Returns true only when the message was handled.
        /// </summary>
        bool SendMessage(T message);
    }
}
