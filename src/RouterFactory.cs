/*
 * Builds a Router from the deserialized configuration object: listeners are added first, then each
 * route with its triggers and its filters with their rules. Configuration items of types not
 * matched here are skipped without error, and a null configuration yields a router with no
 * listeners or routes. The constructor is private, so callers use the static GetRouter, which uses
 * a factory for a single build.
 */
using System.Net;
using Gurock.SmartInspect.Router.Configuration;

namespace Gurock.SmartInspect.Router
{
    public class RouterFactory
    {
        router m_Config;

        RouterFactory(router config)
        {
            m_Config = config;
        }
        
        Router GetRouter()
        {
            Logging.Config.EnterMethod(this, "GetRouter");
            Router router = new Router();
            if (m_Config != null) ApplyConfiguration(router);
            Logging.Config.LeaveMethod(this, "GetRouter");
            return router;
        }

        /// <summary>
        /// Returns a new, unstarted router for the given configuration, which may be null.
        /// </summary>
        public static Router GetRouter(router config)
        {
            return new RouterFactory(config).GetRouter();
        }

        void ApplyConfiguration(Router router)
        {
            Logging.Config.EnterMethod(this, "ApplyConfiguration");

            if (m_Config.listeners != null) ApplyListeners(router, m_Config.listeners);
            if (m_Config.routes != null) ApplyRoutes(router, m_Config.routes);

            Logging.Config.LeaveMethod(this, "ApplyConfiguration");
        }

        void ApplyListeners(Router router, listeners listeners)
        {
            Logging.Config.EnterMethod(this, "ApplyListeners");

            if (listeners.Items != null)
            {
                foreach (object item in listeners.Items)
                {
                    tcplistener tcp = item as tcplistener;

                    if (tcp != null)
                    {
                        // IPAddress.Parse throws FormatException on a malformed address, which
                        // aborts the whole build; the listener is only constructed here and is not
                        // started until Router.Start.
                        router.AddListener(new TcpListener(IPAddress.Parse(tcp.ip), tcp.port));
                    }
                    else
                    {
                        pipelistener pipe = item as pipelistener;

                        if (pipe != null)
                        {
                            router.AddListener(new PipeListener(pipe.pipename, -1));
                        }
                    }
                }
            }

            Logging.Config.LeaveMethod(this, "ApplyListeners");
        }

        void ApplyRoutes(Router router, route[] routes)
        {
            Logging.Config.EnterMethod(this, "ApplyRoutes");

            foreach (route item in routes)
            {
                // The route is registered before its triggers and filters are set, and no clients
                // arrive meanwhile because the router is not started yet; IsDefault is never set
                // here, so AddRoute's default check cannot throw.
                Route route = new Route(item.connections);
                router.AddRoute(route);

                if (item.triggers != null && item.triggers.Items != null)
                {
                    ApplyTriggers(route, item.triggers);
                }

                if (item.filters != null && item.filters.Items != null)
                {
                    ApplyFilters(route, item.filters);
                }
            }

            Logging.Config.LeaveMethod(this, "ApplyRoutes");
        }

        void ApplyTriggers(Route route, triggers triggers)
        {
            Logging.Config.EnterMethod(this, "ApplyTriggers");

            // Triggers are added in configuration order, which fixes the order of parts in each
            // client's gateway key.
            foreach (trigger item in triggers.Items)
            {
                ITrigger trigger = null;

                if (item is triggerapp)
                {
                    Logging.Config.LogMessage("Application trigger");
                    trigger = new ApplicationTrigger();
                }
                else if (item is triggerconn)
                {
                    Logging.Config.LogMessage("Connection trigger");
                    trigger = new ConnectionTrigger();
                }
                else if (item is triggerhost)
                {
                    Logging.Config.LogMessage("Host trigger");
                    trigger = new HostTrigger();
                }

                // An unrecognized trigger type leaves trigger null and is skipped.
                if (trigger != null)
                {
                    route.AddTrigger(trigger);
                }
            }

            Logging.Config.LeaveMethod(this, "ApplyTriggers");
        }

        void ApplyFilters(Route route, filters filters)
        {
            Logging.Config.EnterMethod(this, "ApplyFilters");

            foreach (filter item in filters.Items)
            {
                Filter filter = null;
                
                if (item is filterapp)
                {
                    Logging.Config.LogMessage("Application filter");
                    filter = new ApplicationFilter();
                }
                else if (item is filterhost)
                {
                    Logging.Config.LogMessage("Host filter");
                    filter = new HostFilter();
                }

                if (filter != null)
                {
                    // Rules are filled in before the filter is handed to the route, so the filter
                    // is complete when AddClient first consults it.
                    if (item.Items != null)
                    {
                        ApplyFilterRules(filter, item.Items);
                    }

                    route.AddFilter(filter);
                }
            }

            Logging.Config.LeaveMethod(this, "ApplyFilters");
        }

        void ApplyFilterRules(Filter filter, filterrule[] rules)
        {
            Logging.Config.EnterMethod(this, "ApplyFilterRules");

            // Rules keep the configuration order; each becomes an Allow or Deny FilterRule with
            // the element's value, and other rule types are ignored.
            foreach (filterrule rule in rules)
            {
                IFilterRule filterRule = null;

                if (rule is filterallow)
                {
                    Logging.Config.LogMessage("Rule (type=allow)");
                    Logging.Config.LogString("allow", rule.value);
                    filterRule = new FilterRule(FilterRuleType.Allow, rule.value);
                }
                else if (rule is filterdeny)
                {
                    Logging.Config.LogMessage("Rule (type=deny)");
                    Logging.Config.LogString("deny", rule.value);
                    filterRule = new FilterRule(FilterRuleType.Deny, rule.value);
                }

                if (filterRule != null)
                {
                    filter.Rules.Add(filterRule);
                }
            }

            Logging.Config.LeaveMethod(this, "ApplyFilterRules");
        }
    }
}
