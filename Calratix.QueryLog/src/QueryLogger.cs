/*
 * Appends one tab-separated line per logged query to a daily file in a directory that is checked
 * once at construction, writing a header block when that day's file does not yet exist. A
 * per-instance lock keeps header and entries from concurrent calls from interleaving.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.IO;
using Calratix.Common;

namespace Calratix.QueryLog
{
	public class QueryLogger
	{
		private string _path;
		private object _locker = new object();
		public QueryLogger(string path)
		{
			if(!Directory.Exists(path))
			{
				throw new Exception("The path '" + path + "' does not exist!");
			}

			_path = path;
		}

		public void Log(DataQuery query, int elapsed, int count, bool fromcache)
		{
			lock(_locker)
			{
				// FileName is read once so the header check and the entry use the same file even
				// if the date changes during the call.
				string filename = FileName;

				if(!File.Exists(filename))
				{
					string headerdata = "#Software: Pelroren Calratix Server\r\n";
					headerdata += "#Version: 2.0\r\n";
					headerdata += "#Date: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\r\n";
					headerdata += "#Fields: date ip count time-taken cache query\r\n";

					File.AppendAllText(filename, headerdata);
				}

				string clientip = this.CallerAddress;
				// A non-empty IPMask on the query replaces the caller's address in the ip column.
				if(!string.IsNullOrEmpty(query.IPMask))
					clientip = query.IPMask;

				// Columns follow the #Fields header order, with elapsed as time-taken and the
				// cache flag written as 1 or 0.
				string data = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ff") + "\t" + clientip + "\t" + count + "\t" + elapsed + "\t" + (fromcache ? "1" : "0") + "\t" + query.ToString() + "\r\n";

				File.AppendAllText(filename, data);
			}
		}

		private string FileName
		{
			get
			{
				string todate = DateTime.Now.ToString("yyyy-MM-dd");
				// The file name is the local date plus ".query.log", so a new file and header
				// start each day.
				return Path.Combine(_path, todate) + ".query.log";
			}
		}

		private string CallerAddress
		{
			get
			{
				if(OperationContext.Current != null )
				{
					if(OperationContext.Current.IncomingMessageProperties != null)
					{
						RemoteEndpointMessageProperty remoteEndpointMessageProperty = OperationContext.Current.IncomingMessageProperties[RemoteEndpointMessageProperty.Name] as RemoteEndpointMessageProperty;

						if(remoteEndpointMessageProperty != null)
						{
							return remoteEndpointMessageProperty.Address;
						}
					}
				}

				// An empty address is returned outside a WCF call or when the message has no
				// remote endpoint property.
				return string.Empty;
			}
		}
	}
}
