using System;

namespace Shared
{
	/// <summary>
	/// The clock of the game's real-time rules (contract expiry, artifact activation, real-time
	/// interpolation). No time server is reached, so it reads the device's UTC clock.
	/// </summary>
	public class ServerTime
	{
		private static ServerTime instance;

		public static ServerTime S
		{
			get
			{
				if (instance == null)
				{
					instance = new ServerTime();
				}
				return instance;
			}
		}

		public DateTime DateTime
		{
			get { return DateTime.UtcNow; }
		}
	}
}
