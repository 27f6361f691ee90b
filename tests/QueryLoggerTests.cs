/*
 * Checks QueryLogger both directly and from inside a WCF operation hosted on loopback. Each test
 * logs into a new temp folder and reads back the file named for today's date, so tests never share
 * a log. The hosted test shows the address column filled with the caller's IP.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Calratix.Common;
using Calratix.QueryLog;
using Xunit;

namespace Calratix.Tests
{
	/// <summary>
	/// QueryLogger on its own and inside a self-hosted WCF service operation
	/// </summary>
	public class QueryLoggerTests
	{
		[ServiceContract]
		public interface IQueryService
		{
			[OperationContract]
			void Run(string text);
		}

		/// <summary>
		/// Single instance mode is needed because the host wraps an already-built service object
		/// that carries the test's logger.
		/// </summary>
		[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
		public class QueryService : IQueryService
		{
			private QueryLogger _logger;
			public QueryService(QueryLogger logger)
			{
				_logger = logger;
			}

			public void Run(string text)
			{
				_logger.Log(new DataQuery { QueryText = text }, 1, 1, false);
			}
		}

		private static string NewFolder()
		{
			return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
		}

		private static string[] LogLines(string folder)
		{
			return File.ReadAllLines(Path.Combine(folder, DateTime.Now.ToString("yyyy-MM-dd") + ".query.log"));
		}

		[Fact]
		public void MissingFolderThrows()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

			Exception e = Assert.Throws<Exception>(() => new QueryLogger(folder));
			Assert.Equal("The path '" + folder + "' does not exist!", e.Message);
		}

		[Fact]
		public void LogWritesHeaderOnceThenOneLinePerCall()
		{
			string folder = NewFolder();
			QueryLogger logger = new QueryLogger(folder);
			logger.Log(new DataQuery { QueryText = "select a" }, 12, 3, true);
			logger.Log(new DataQuery { QueryText = "select b", IPMask = "masked" }, 5, 0, false);

			string[] lines = LogLines(folder);
			Assert.Equal(6, lines.Length);
			Assert.All(lines.Take(4), x => Assert.StartsWith("#", x));
			// After column 0 come the mask (empty when unset), the second number, then the first,
			// the flag as 1 or 0, and the text. For example, Log(..., 12, 3, true) gives "", "3",
			// "12", "1".
			Assert.Equal(new[] { "", "3", "12", "1", "select a" }, lines[4].Split('\t').Skip(1));
			Assert.Equal(new[] { "masked", "0", "5", "0", "select b" }, lines[5].Split('\t').Skip(1));
		}

		[Fact]
		public void LogInsideWcfOperationWritesCallerAddress()
		{
			string folder = NewFolder();
			// Port 0 lets the OS pick a free port, and stopping the listener frees that port for
			// the service host.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Uri address = new Uri("http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/query");
			listener.Stop();

			ServiceHost host = new ServiceHost(new QueryService(new QueryLogger(folder)), address);
			host.AddServiceEndpoint(typeof(IQueryService), new BasicHttpBinding(), "");
			host.Open();
			try
			{
				new ChannelFactory<IQueryService>(new BasicHttpBinding(), new EndpointAddress(address)).CreateChannel().Run("select c");
			}
			finally
			{
				// Closing in finally releases the port even if the call throws.
				host.Close();
			}

			Assert.Equal("127.0.0.1", LogLines(folder).Last().Split('\t')[1]);
		}
	}
}
