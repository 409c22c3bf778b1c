/*
 * Runs a self-hosted Web API server at the base URL given as the first argument, routes
 * SemperServer paths to controllers, and serves until Enter is pressed; startup errors are logged,
 * not rethrown.
 */
using System;
using SBase;
using DatabaseHandlers;
using System.Net.Http;
using System.Web.Http.SelfHost;
using System.Web.Http;
using System.Dynamic;
using System.Net.Http.Headers;

namespace WEBHOST {
	class Program {
		static void Main (string[] args) {
			try {
				if (args.Length > 0) {
					string url = args [0];
					HttpSelfHostConfiguration config = new HttpSelfHostConfiguration (url);
					// With no XML media types left, responses fall back to JSON.
					config.Formatters.XmlFormatter.SupportedMediaTypes.Clear ();
					config.MaxReceivedMessageSize = int.MaxValue;
					// Mono holds a pool thread for each pending receive; the default of 100 per core
					// starves the pool and stalls the host.
					config.MaxConcurrentRequests = 8;
					// For example SemperServer/WEB/Get/5 selects controller WEB, action Get and id
					// 5; id may be left out.
					config.Routes.MapHttpRoute (
					                           name: "DefaultApiRoute",
					                           routeTemplate: "SemperServer/{controller}/{action}/{id}",
					                           defaults: new { controller = "WEB", id = RouteParameter.Optional }
					                           );
					using (HttpSelfHostServer server = new HttpSelfHostServer (config)) {
						// Blocks until listening, so the URL is printed only after a successful
						// open; failures reach the catch below.
						server.OpenAsync ().Wait ();
						Console.WriteLine ("Web Server running on " + url + "/SemperServer/WEB/");
						Console.WriteLine ("Press Enter to quit.");
						Console.ReadLine ();
					}
				} else {
					Console.WriteLine ("No startup url received !");
				}
			} catch (Exception ex) {
				Utils.WriteLog (ex);
			}
		}

	}
}
