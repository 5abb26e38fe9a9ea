namespace SerialServerManager
{
	/// <summary>
	/// Contains information for getting configuration
	/// </summary>
	public class GetConfigurationParams
	{
		/// <summary>Manages messages and transports layer communication</summary>        
		public IFramedCommunicationManager CommunicationManager;

		

        /// <summary>
        /// Initializes a new instance of the GetConfigurationParams class with the specified ComunicationManager.
        /// </summary>
        /// <param name="comunicationManager">Managing messages and transports layer communication</param>
        public GetConfigurationParams(IFramedCommunicationManager comunicationManager)
		{
			// The same manager is used for both reading and, in the derived class, writing
			// configuration.
			this.CommunicationManager = comunicationManager;
		}
	}

    /// <summary>
    /// Contains information for setting configuration
    /// </summary>
    public class SetConfigurationParams : GetConfigurationParams
    {
        /// <summary>Contains information about the device's configurations.</summary>               
        public Messages.ConfigurationRequest DeviceConfiguration;

        /// <summary>
        /// Initializes a new instance of the SetConfigurationParams class with the specified ComunicationManager and DeviceConfiguration.
        /// </summary>
        /// <param name="comunicationManager">Managing messages and transports layer communication</param>
        /// <param name="deviceConfiguration">Contains information about the device's configurations</param>
        public SetConfigurationParams(IFramedCommunicationManager comunicationManager, Messages.ConfigurationRequest deviceConfiguration)
            : base(comunicationManager)
        {
            this.DeviceConfiguration = deviceConfiguration;
        }
    }
}
