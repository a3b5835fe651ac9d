/*
 * Checks that the shipped configuration is read from Router.xml in the application directory and
 * builds a router, and that a file failing the schema is refused with a validation exception
 * before any router is built.
 */
using System;
using System.IO;
using System.Xml.Schema;
using Xunit;

namespace Gurock.SmartInspect.Router.Tests {

	public class ConfigurationTests {

		[Fact]
		public void ShippedConfigurationBuildsARouter() {
			Configuration.router config = ServiceConfiguration.GetConfiguration(
				ApplicationData.Schema, ApplicationData.Configuration);

			Assert.Equal(Path.Combine(Application.Directory, "Router.xml"), ApplicationData.Configuration);
			Assert.NotNull(RouterFactory.GetRouter(config));
		}

		[Fact]
		public void ConfigurationThatBreaksTheSchemaIsRefused() {
			string file = Path.GetTempFileName();
			// The test expects this document, a tcp listener given only an ip, to fail schema
			// validation.
			File.WriteAllText(file, "<router><listeners><tcplistener ip=\"127.0.0.1\"/></listeners></router>");

			Assert.Throws<XmlSchemaValidationException>(() =>
				ServiceConfiguration.GetConfiguration(ApplicationData.Schema, file));
		}
	}
}
