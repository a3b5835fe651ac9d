/*
 * Reads the router configuration in two passes over the file: first it is validated against an XML
 * schema, then it is deserialized into the router configuration type with XmlSerializer.
 * Validation errors do not stop the reading; the first one is kept and thrown once the whole
 * document has been read.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using IO = System.IO;
using Gurock.SmartInspect.Router.Configuration;

namespace Gurock.SmartInspect.Router
{
    public static class ServiceConfiguration
    {
        class Validator
        {
            /// <summary>
            /// Holds the first exception from either schema loading or document validation; later
            /// ones are ignored.
            /// </summary>
            Exception m_Exception;

            public void ValidateFile(string schemaFile, string xmlFile)
            {
                XmlSchemaSet schemaCollection = new XmlSchemaSet();
                schemaCollection.Add(LoadSchema(schemaFile));

                using (IO.TextReader input = new IO.StreamReader(xmlFile))
                {
                    XmlReaderSettings settings = new XmlReaderSettings();
                    settings.Schemas = schemaCollection;
                    settings.ValidationType = ValidationType.Schema;
                    settings.ValidationEventHandler +=
                        new ValidationEventHandler(ValidationCallback);

                    XmlReader reader = XmlReader.Create(input, settings);

                    // Reading every node is what drives validation; nothing from the reader is
                    // kept.
                    while (reader.Read())
                    {
                    }
                }

                if (m_Exception != null)
                {
                    throw m_Exception;
                }
            }

            XmlSchema LoadSchema(string schemaFile)
            {
                using (IO.TextReader input = new IO.StreamReader(schemaFile))
                {
                    // Errors in the schema itself go to the same callback, so they are thrown
                    // along with document errors after the read.
                    return XmlSchema.Read(input,
                        new ValidationEventHandler(ValidationCallback));
                }
            }

            void ValidationCallback(object sender, ValidationEventArgs args)
            {
                if (args.Exception != null && m_Exception == null)
                {
                    m_Exception = args.Exception;
                }
            }
        }

        public static router GetConfiguration(string schemaFile, string configFile)
        {
            Logging.Config.LogString("schemaFile", schemaFile);
            Logging.Config.LogString("configFile", configFile);

            ValidateConfiguration(schemaFile, configFile);
            // Only reached if validation threw nothing; the file is then opened a second time to
            // be deserialized.
            return LoadConfiguration(configFile);
        }

        static void ValidateConfiguration(string schemaFile, string configFile)
        {
            Validator validator = new Validator();
            validator.ValidateFile(schemaFile, configFile);
        }

        static router LoadConfiguration(string configFile)
        {
            using (IO.TextReader input = new IO.StreamReader(configFile))
            {
                XmlSerializer ser = new XmlSerializer(typeof(router));
                return (router) ser.Deserialize(input);
            }
        }
    }
}
