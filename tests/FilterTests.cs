/*
 * Tests how filters decide whether a client is accepted: ordered allow and deny rules on
 * application or host names, and FilterAll and FilterAny, which combine several filters.
 */
using Xunit;

namespace Gurock.SmartInspect.Router.Tests {

	public class FilterTests {

		static IClient Client(string appName) {
			return new PipeClient("pipe") { AppName = appName, HostName = "host" };
		}

		[Fact]
		public void FirstMatchingRuleDecidesAndNoMatchAccepts() {
			ApplicationFilter filter = new ApplicationFilter();
			filter.Rules.Add(new FilterRule(FilterRuleType.Deny, "Noisy"));
			filter.Rules.Add(new FilterRule(FilterRuleType.Allow, "noisy"));
			filter.Rules.Add(new FilterRule(FilterRuleType.Allow, "Quiet"));

			// NOISY matches the first rule, Noisy, with case ignored, so Deny decides before the
			// later lowercase Allow is reached; Other and the empty name match no rule and are
			// accepted.
			Assert.False(filter.Accepts(Client("NOISY")));
			Assert.True(filter.Accepts(Client("Quiet")));
			Assert.True(filter.Accepts(Client("Other")));
			Assert.True(filter.Accepts(Client("")));

			filter.Rules.Add(new FilterRule(FilterRuleType.Deny, "*"));
			Assert.False(filter.Accepts(Client("Other")));
			// The wildcard Deny now catches Other, but the empty name is still accepted, so the
			// test expects * not to match an empty application name.
			Assert.True(filter.Accepts(Client("")));
		}

		[Fact]
		public void FilterAllNeedsEveryFilterAndFilterAnyOne() {
			ApplicationFilter app = new ApplicationFilter();
			app.Rules.Add(new FilterRule(FilterRuleType.Deny, "Noisy"));
			HostFilter host = new HostFilter();
			host.Rules.Add(new FilterRule(FilterRuleType.Deny, "host"));

			FilterAll all = new FilterAll();
			all.Add(app);
			FilterAny any = new FilterAny();
			any.Add(app);

			Assert.True(all.Accepts(Client("Quiet")));
			Assert.True(any.Accepts(Client("Quiet")));

			all.Add(host);
			any.Add(host);

			// Every client here has host name host, which the host filter denies, so FilterAll
			// refuses Quiet while FilterAny still accepts it through the application filter; Noisy
			// fails both filters, so FilterAny refuses it too.
			Assert.False(all.Accepts(Client("Quiet")));
			Assert.True(any.Accepts(Client("Quiet")));
			Assert.False(any.Accepts(Client("Noisy")));
		}
	}
}
