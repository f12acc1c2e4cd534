/*
 * Drives WebClient against ApiServer over real HTTP and checks what each verb returns or throws,
 * along with the IntegrationLog entry each call leaves. The tests cover success, JSON error
 * replies, replies that are not JSON, and no reply at all. Every test starts with an empty log and
 * a server on a new loopback port with the key secret, and each test's counts of log entries rely
 * on that.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Api;
using CALRIBEX.LANVARO.Integration.Client;
using CALRIBEX.LANVARO.Integration.Logging;
using CALRIBEX.LANVARO.Model;
using Newtonsoft.Json;
using Xunit;
using WebClient = CALRIBEX.LANVARO.Integration.Client.WebClient;

namespace CALRIBEX.LANVARO.Integration.Tests
{
    /// <summary>
    /// Each test runs against its own stand-in API on a free loopback port.
    /// </summary>
    public class WebClientTests : IDisposable
    {
        /// <summary>
        /// The prefix gets a trailing slash because HttpListener requires one. _endpoint is already
        /// set here, since field initializers run before the constructor body.
        /// </summary>
        public WebClientTests()
        {
            IntegrationLog.Clear();
            _server = new ApiServer(_endpoint + "/", "secret");
            _server.Start();
        }

        /// <summary>
        /// xUnit calls Dispose after each test, so closing the listener ends the server's thread
        /// and frees the port.
        /// </summary>
        public void Dispose()
        {
            _server.Stop();
        }

        readonly string _endpoint = $"http://127.0.0.1:{FreePort()}";
        readonly ApiServer _server;

        /// <summary>
        /// Binding to port 0 lets the system pick an unused port. The port is read back and then
        /// released so the server can take it.
        /// </summary>
        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void EachVerbReturnsTheReplyAndLogsSuccess()
        {
            var client = new WebClient("Test", _endpoint, "secret");
            var url = client.Endpoint + "/orders/1";

            Assert.Equal("{\"qty\":1}", JsonConvert.SerializeObject(client.Post(url, new { qty = 1 })));
            Assert.Equal("{\"qty\":2}", JsonConvert.SerializeObject(client.Put(url, new { qty = 2 })));
            Assert.Equal("{\"qty\":2}", JsonConvert.SerializeObject(client.Get(url)));
            client.Delete(url);
            Assert.Throws<IntegrationException>(() => client.Get(url));

            // Take(4) leaves out the fifth entry, which is the failure logged by the last Get. GET
            // and DELETE send no body, so their Request is empty, and the Response for DELETE is
            // the document the server removed.
            var logs = EntityStore.Query<IntegrationLog>().Take(4).ToList();
            Assert.Equal(new[] { "POST", "PUT", "GET", "DELETE" }, logs.Select(l => l.Method));
            Assert.Equal(new[] { "{\"qty\":1}", "{\"qty\":2}", "", "" }, logs.Select(l => l.Request));
            Assert.Equal(new[] { "{\"qty\":1}", "{\"qty\":2}", "{\"qty\":2}", "{\"qty\":2}" }, logs.Select(l => l.Response));
            Assert.All(logs, l =>
            {
                Assert.Equal(url, l.Url);
                Assert.Equal(CallDirection.Outgoing, l.Direction);
                Assert.Equal(ResultStatus.Success, l.Status);
            });
        }

        [Fact]
        public void ErrorRepliesThrowTitleAndDetailsAndLogFailure()
        {
            var client = new WebClient("Test", _endpoint, "secret");
            var wrongKey = new WebClient("Test", _endpoint, "wrong");
            var url = _endpoint + "/missing";
            // The expected messages join the error reply's title and details with a colon. The
            // wrong key is refused with 401 before the path is looked at.
            const string unauthorized = "Unauthorized:The api-key header is missing or wrong";
            const string notFound = "Not Found:No document at /missing";

            Assert.Equal(unauthorized, Assert.Throws<IntegrationException>(() => wrongKey.Post(url, new { })).Message);
            Assert.Equal(unauthorized, Assert.Throws<IntegrationException>(() => wrongKey.Put(url, new { })).Message);
            Assert.Equal(notFound, Assert.Throws<IntegrationException>(() => client.Get(url)).Message);
            Assert.Equal(notFound, Assert.Throws<IntegrationException>(() => client.Delete(url)).Message);

            AssertEachVerbLoggedFailure(response => Assert.StartsWith("{\"errors\":{\"title\":", response));
        }

        [Fact]
        public void ErrorRepliesThatAreNotJsonAreLoggedAsFailure()
        {
            // The listener itself answers a host name other than its prefix's with an HTML page.
            var client = new WebClient("Test", _endpoint, "secret");
            var url = _endpoint.Replace("127.0.0.1", "localhost") + "/orders";

            // Each call throws a Newtonsoft JsonException or a subtype because the page is not
            // JSON, and a failure entry is still logged with the page as its response.
            Assert.ThrowsAny<JsonException>(() => client.Post(url, new { }));
            Assert.ThrowsAny<JsonException>(() => client.Put(url, new { }));
            Assert.ThrowsAny<JsonException>(() => client.Get(url));
            Assert.ThrowsAny<JsonException>(() => client.Delete(url));

            AssertEachVerbLoggedFailure(response => Assert.StartsWith("<h1>", response));
        }

        [Fact]
        public void CallsWithNoReplyLogFailureAndPostReturnsNull()
        {
            // Nothing listens on this newly freed port, so every call fails to connect. POST gives
            // null, while the other verbs throw an IntegrationException that wraps the
            // WebException, and no response is logged.
            var url = $"http://127.0.0.1:{FreePort()}/orders";
            var client = new WebClient("Test", url, "secret");

            Assert.Null(client.Post(url, new { }));
            Assert.IsType<WebException>(Assert.Throws<IntegrationException>(() => client.Put(url, new { })).InnerException);
            Assert.IsType<WebException>(Assert.Throws<IntegrationException>(() => client.Get(url)).InnerException);
            Assert.IsType<WebException>(Assert.Throws<IntegrationException>(() => client.Delete(url)).InnerException);

            AssertEachVerbLoggedFailure(response => Assert.Null(response));
        }

        /// <summary>
        /// Expects exactly four entries, one per verb in call order and all failures. This holds
        /// only because the constructor cleared the log.
        /// </summary>
        static void AssertEachVerbLoggedFailure(Action<string> assertResponse)
        {
            var logs = EntityStore.Query<IntegrationLog>().ToList();
            Assert.Equal(new[] { "POST", "PUT", "GET", "DELETE" }, logs.Select(l => l.Method));
            Assert.All(logs, l => Assert.Equal(ResultStatus.Failure, l.Status));
            Assert.All(logs, l => assertResponse(l.Response));
        }
    }
}
