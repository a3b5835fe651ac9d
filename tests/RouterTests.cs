/*
 * Checks that a router takes at most one default route, refuses Start while already started, and,
 * with no listeners, can be stopped and started again.
 */
using Xunit;

namespace Gurock.SmartInspect.Router.Tests {

	public class RouterTests {

		[Fact]
		public void SecondDefaultRouteAndSecondStartAreRefused() {
			Router router = new Router();
			router.AddRoute(new Route("text(filename=log.txt)") { IsDefault = true });

			// The second default route is refused even with the same connection string.
			Assert.Throws<RouterException>(() => router.AddRoute(new Route("text(filename=log.txt)") { IsDefault = true }));

			router.Start();
			Assert.Equal(RouterState.Started, router.State);
			Assert.Throws<RouterException>(() => router.Start());

			// A router without listeners stops and starts again.
			router.Stop();
			Assert.Equal(RouterState.Stopped, router.State);
			router.Start();
		}
	}
}
