using System.Net;
using System.Net.Sockets;
using Xunit;

namespace IPictPlugin.Tests
{
	[Collection("Registry")]
	public class IPictDBServiceTests
	{
		private readonly RegistryKeyFixture key;

		public IPictDBServiceTests(RegistryKeyFixture key)
		{
			this.key = key;
			key.Reset();
		}

		/// <summary>
		/// The address carries a {0} placeholder that is filled from PrimaryServerPort, so only the
		/// port changes from test to test.
		/// </summary>
		private void PointAt(int port)
		{
			key.Set("PrimaryServerAddress", "http://localhost:{0}/gtg/service/find");
			key.Set("PrimaryServerPort", port.ToString());
		}

		private static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			var port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		[Fact]
		public void PingFindsTheServiceOnlyWhereItRuns()
		{
			var port = FreePort();
			PointAt(port);
			// Nothing listens on the fresh port yet, so the ping has to fail here.
			Assert.False(IPictDBService.Instance.PingServices());

			var service = new GeotagService.GeotagService();
			service.Start(port);
			try
			{
				// The ping must succeed on every one of the three calls, not just the first.
				for (var attempt = 0; attempt < 3; attempt++)
				{
					Assert.True(IPictDBService.Instance.PingServices());
				}
			}
			finally
			{
				service.Stop();
			}
		}

		[Fact]
		public void KeywordsComeFromTheService()
		{
			var port = FreePort();
			PointAt(port);
			var service = new GeotagService.GeotagService();
			service.Start(port);
			try
			{
				var keywords = IPictDBService.Instance.GetKeywords("user@example.com", 48.8584, 2.2945, "2026-07-14 18:30:00");
				Assert.Equal(new[] { "Paris", "France", "Bastille Day" }, keywords);

				var error = Assert.Throws<WebServiceException>(() => IPictDBService.Instance.GetKeywords("", 48.8584, 2.2945, "2026-07-14 18:30:00"));
				Assert.Equal("email is required", error.Message);
			}
			finally
			{
				service.Stop();
			}
		}
	}
}
