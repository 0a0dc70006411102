namespace SerialInterface
{
    /// <summary>
    /// errors reported through <see cref="OnErrorDetected"/>
    /// </summary>
    public enum ErrorCode
    {
        NONE,
        LOST_CONNECTION,
        /// <summary>
        /// no answer within the timeout of the request
        /// </summary>
        Timeout,
        /// <summary>
        /// the request could not be built or the answer could not be read
        /// </summary>
        Messageerror,
        /// <summary>
        /// the command rejected its parameters
        /// </summary>
        ParameterNotValid
    }
}
