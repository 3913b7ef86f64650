// Stand-in for the iPictDB geotag web service (the maker's server, which can't be had here).
// Answers GET /gtg/service/find as IPictDBService expects: the nearest place of places.txt
// and, with withEvents=true and a date, that place's events of that day from events.txt.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace GeotagService
{
	public class GeotagService
	{
		private readonly HttpListener listener = new HttpListener();
		private readonly string dataFolder = AppDomain.CurrentDomain.BaseDirectory;

		public static void Main(string[] args)
		{
			var port = args.Length > 0 ? Int32.Parse(args[0]) : 8080;
			new GeotagService().Start(port);
			Console.WriteLine("Geotag service stand-in on http://localhost:{0}/gtg/service/find", port);
			Thread.Sleep(Timeout.Infinite);
		}

		public void Start(int port)
		{
			listener.Prefixes.Add(String.Format("http://localhost:{0}/", port));
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public void Stop()
		{
			listener.Close();
		}

		private void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				var found = context.Request.HttpMethod == "GET" && context.Request.Url.AbsolutePath == "/gtg/service/find";
				context.Response.StatusCode = found ? 200 : 404;
				var body = Encoding.UTF8.GetBytes(found ? Find(context.Request.QueryString) : string.Empty);
				context.Response.ContentType = "text/xml";
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}

		private string Find(NameValueCollection query)
		{
			if (String.IsNullOrEmpty(query["email"]))
			{
				return "<response><status>FAIL</status><error>email is required</error></response>";
			}
			var keywords = new List<string>();
			double lat, lon;
			if (Double.TryParse(query["latitude"], NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
				&& Double.TryParse(query["longitude"], NumberStyles.Float, CultureInfo.InvariantCulture, out lon))
			{
				var place = ReadData("places.txt")
					.OrderBy(p => Math.Pow(Double.Parse(p[2], CultureInfo.InvariantCulture) - lat, 2) + Math.Pow(Double.Parse(p[3], CultureInfo.InvariantCulture) - lon, 2))
					.First();
				keywords.Add(place[0]);
				keywords.Add(place[1]);
				DateTime day;
				if (query["withEvents"] == "true" && DateTime.TryParseExact(query["date"], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out day))
				{
					var dayString = day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
					keywords.AddRange(ReadData("events.txt")
						.Where(e => e[0] == dayString && e[1] == place[0])
						.Select(e => e[2]));
				}
			}
			return String.Format("<response><status>OK</status><message>{0}</message></response>", String.Join(";", keywords));
		}

		private IEnumerable<string[]> ReadData(string file)
		{
			return File.ReadAllLines(Path.Combine(dataFolder, file))
				.Where(line => line.Trim().Length > 0)
				.Select(line => line.Split(';'));
		}
	}
}
