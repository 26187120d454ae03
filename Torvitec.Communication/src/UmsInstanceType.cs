namespace Torvitec.Communication
{
    /// <summary>
    /// The type of the instance.
    /// </summary>
    public enum UmsInstanceType
    {
        /// <summary>
        /// Passed to the factory to select the instance role; exposed again as IUms.Gender.
        /// </summary>
        Client,
        Server,
        ServerClient = Client,
        ServerHost = Server
    }
}
