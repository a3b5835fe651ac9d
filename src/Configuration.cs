/*
 * XmlSerializer reads the router's configuration into these classes: the listeners to open, the
 * routes with their triggers and filters, and the level of the router's own logging. Element and
 * attribute names follow the class and field names, so renaming one changes the XML that is read.
 * Choice elements fill Items arrays in document order, and each item is typed by its element name.
 */
using System.Xml.Serialization;

// The classes of Router.xsd, in the form that xsd.exe generates: one class an element, named as the
// element, with only the members that the router reads.
namespace Gurock.SmartInspect.Router.Configuration
{
    [XmlRoot(Namespace = "", IsNullable = false)]
    public partial class router
    {
        public listeners listeners;

        /// <summary>
        /// Read from a routes element that wraps one route element per route.
        /// </summary>
        [XmlArrayItem("route", IsNullable = false)]
        public route[] routes;

        public logging logging;
    }

    public partial class logging
    {
        [XmlAttribute]
        public loglevel level;
    }

    /// <summary>
    /// Attribute text must be a member name exactly, in lowercase, or reading fails; members run
    /// lowest to highest, in the same order as Level.
    /// </summary>
    public enum loglevel
    {
        debug,
        verbose,
        message,
        warning,
        error,
        fatal,
    }

    public partial class listeners
    {
        [XmlElement("pipelistener", typeof(pipelistener))]
        [XmlElement("tcplistener", typeof(tcplistener))]
        public object[] Items;
    }

    public partial class tcplistener
    {
        [XmlAttribute]
        public string ip;

        /// <summary>
        /// An absent port attribute leaves 0.
        /// </summary>
        [XmlAttribute]
        public int port;
    }

    public partial class pipelistener
    {
        [XmlAttribute]
        public string pipename;
    }

    public partial class route
    {
        public triggers triggers;

        public filters filters;

        /// <summary>
        /// May hold trigger names as placeholders that ITrigger.Expand's values replace.
        /// </summary>
        [XmlAttribute]
        public string connections;
    }

    public partial class triggers
    {
        [XmlElement("triggerapp", typeof(triggerapp))]
        [XmlElement("triggerconn", typeof(triggerconn))]
        [XmlElement("triggerhost", typeof(triggerhost))]
        public trigger[] Items;
    }

    [XmlInclude(typeof(triggerapp))]
    [XmlInclude(typeof(triggerconn))]
    [XmlInclude(typeof(triggerhost))]
    public partial class trigger
    {
    }

    public partial class triggerapp : trigger
    {
    }

    public partial class triggerconn : trigger
    {
    }

    public partial class triggerhost : trigger
    {
    }

    public partial class filters
    {
        [XmlElement("filterapp", typeof(filterapp))]
        [XmlElement("filterhost", typeof(filterhost))]
        public filter[] Items;
    }

    [XmlInclude(typeof(filterapp))]
    [XmlInclude(typeof(filterhost))]
    public partial class filter
    {
        /// <summary>
        /// Kept in document order; since a rule that does not match defers to the next one, order
        /// decides.
        /// </summary>
        [XmlElement("filterallow", typeof(filterallow))]
        [XmlElement("filterdeny", typeof(filterdeny))]
        public filterrule[] Items;
    }

    public partial class filterapp : filter
    {
    }

    public partial class filterhost : filter
    {
    }

    [XmlInclude(typeof(filterallow))]
    [XmlInclude(typeof(filterdeny))]
    public partial class filterrule
    {
        [XmlAttribute]
        public string value;
    }

    public partial class filterallow : filterrule
    {
    }

    public partial class filterdeny : filterrule
    {
    }
}
