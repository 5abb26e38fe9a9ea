using System;

namespace SerialServerManager
{
	/// <summary>
	/// Progress of a configuration transfer.
	/// </summary>
	public class ConfigurationEventArgs : EventArgs
	{
		/// <summary>Progress percentage</summary>
		public int ProgressPercentage;

		public ConfigurationEventArgs(int progressPercentage)
		{
			this.ProgressPercentage = progressPercentage;
		}
	}

	public delegate void BlockSentEvent(object sender, BlockSentEventArgs e);

	/// <summary>
	/// Provides information for the ProgressChanged event. 
	/// </summary>
	public class BlockSentEventArgs : ConfigurationEventArgs
	{
		/// <summary>Information about name of sent block</summary>		
		public string BlockName;
        
        /// <summary>
		/// Initializes a new instance of the BlockSentEventArgs class with the specified progress percentage and block name .
		/// </summary>
		/// <param name="progressPercentage">Progress percentage</param>
		/// <param name="blockName">Name of sent block</param>
		public BlockSentEventArgs(int progressPercentage, string blockName)
			: base(progressPercentage)
		{
			this.BlockName = blockName;
		}
	}
}
