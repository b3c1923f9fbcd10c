using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using Xunit;

namespace CollegePay.Tests
{
    // Starts the program as Program.BuildWebHost builds it, and the WebPay stand-in from stubs/, on loopback ports.
    public class HomeControllerTests
    {
        const string App = "http://localhost:61498", Gateway = "http://localhost:61499";
        /// <summary>
        /// Redirects are not followed, so tests can read the Location header of the app's and
        /// gateway's 302 answers.
        /// </summary>
        static readonly HttpClient Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri(App) };

        static HomeControllerTests()
        {
            // The gateway's entry point runs the host until shutdown, so it is run on a pool
            // thread; Start on the next line returns once the app is listening.
            Task.Run(() => Assembly.Load("WebPay").EntryPoint.Invoke(null, new object[] { new[] { "--urls", Gateway } }));
            Program.BuildWebHost(new[] { "--urls", App, "--WebPayUrl", Gateway + "/webpay" }).Start();
            while (!Client.GetAsync(Gateway).ContinueWith(t => t.IsCompletedSuccessfully).Result) Thread.Sleep(100);
        }

        static Task<HttpResponseMessage> StartPayment(string amount) => Client.PostAsync("/Home/InputSession",
            new FormUrlEncodedContent(new Dictionary<string, string> { ["Name"] = "Ada", ["CustomerId"] = "C1", ["Amount"] = amount }));

        /// <summary>
        /// The relative Location is resolved against the client's base address.
        /// </summary>
        static async Task<string> Details(string amount) => await Client.GetStringAsync((await StartPayment(amount)).Headers.Location);

        /// <summary>
        /// Only inputs whose value attribute directly follows the name attribute are captured.
        /// Values are HTML-decoded so that encoded characters such as &amp; come back as posted. A
        /// repeated name would make ToDictionary throw.
        /// </summary>
        static Dictionary<string, string> Fields(string page) => Regex.Matches(page, "name=\"(\\w+)\" value=\"([^\"]*)\"")
            .ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));

        [Fact]
        public async Task Index_ShowsFeeForm()
        {
            var page = await Client.GetStringAsync("/");
            // These are exact markup strings, so changing attribute order or spacing in the view
            // fails the test.
            Assert.Contains("<form method=\"post\" action=\"/Home/InputSession\">", page);
            foreach (var field in new[] { "Name", "CustomerId", "Amount" })
                Assert.Contains($"<input name=\"{field}\" />", page);
        }

        /// <summary>
        /// Both rows expect 30000 kobo added to the amount in kobo. In the second row the splits
        /// 60035 + 20012 + 20010 add up to the base 100057; the first two are at or above 60% and
        /// 20%, and the third takes the rest.
        /// </summary>
        [Theory]
        [InlineData("1000", "130000", "60000", "20000", "20000")]
        [InlineData("1000.57", "130057", "60035", "20012", "20010")]
        public async Task InputSession_SplitsAmountAddsFeeAndRedirectsToDetails(string amount, string minorAmount, string split1, string split2, string split3)
        {
            var location = (await StartPayment(amount)).Headers.Location.OriginalString;
            Assert.StartsWith("/Home/Details?", location);
            // The & on both sides means txn_ref must be neither the first nor the last query
            // parameter.
            Assert.Matches("&txn_ref=SF[0-9a-f]{7}&", location);
            Assert.Contains($"&minorAmount={minorAmount}&Split1Amount={split1}&Split2Amount={split2}&Split3Amount={split3}&", location);
        }

        [Fact]
        public async Task Details_ShowsCheckoutWithFormToGateway()
        {
            var page = await Details("1000.57");
            var fields = Fields(page);
            Assert.Contains($"<form method=\"post\" action=\"{Gateway}/webpay/pay\">", page);
            Assert.Contains("Payer: Ada (C1)", page);
            Assert.Contains("Reference: " + fields["txn_ref"], page);
            Assert.Contains("(130057 kobo)", page);
            Assert.Contains("60035 / 20012 / 20010", page);
            // Assert.Equal compares the keys in sequence, so both the field set and its page order
            // are checked.
            Assert.Equal(new[] { "product_id", "pay_item_id", "amount", "currency", "site_redirect_url", "txn_ref", "cust_id", "cust_name", "hash" }, fields.Keys);
            Assert.Equal("130057", fields["amount"]);
        }

        [Fact]
        public async Task Redirect_AfterPayAtGateway_ShowsRecordedTransactionNotPaid()
        {
            var fields = Fields(await Details("1000.57"));
            // The stub answers 400 unless the hash matches its own SHA-512 formula and key, so the
            // expected 302 also checks the app's hash.
            var back = await Client.PostAsync(Gateway + "/webpay/pay", new FormUrlEncodedContent(fields));
            Assert.Equal(HttpStatusCode.Redirect, back.StatusCode);
            Assert.StartsWith("http://localhost:61398/Home/Redirect?", back.Headers.Location.AbsoluteUri);
            // Only the path and query are reused, so this request reaches the app through the
            // client's base address whatever host the Location names.
            var page = await Client.GetStringAsync(back.Headers.Location.PathAndQuery);
            Assert.Contains("<p>Reference: " + fields["txn_ref"], page);
            Assert.Contains("MerchantReference: " + fields["txn_ref"], page);
            Assert.Equal(2, Regex.Matches(page, "Amount: 130057").Count);
            Assert.Contains("ResponseCode: NOT_PAID", page);
        }

        [Fact]
        public async Task Redirect_ForReferenceGatewayNeverSaw_ShowsGatewayAnswer()
        {
            // This reference was never posted to the stub, so its status query finds no
            // transaction.
            var page = await Client.GetStringAsync("/Home/Redirect?txnref=SFnever0&amount=1");
            Assert.Contains("ResponseCode: NOT_FOUND", page);
        }

        [Fact]
        public async Task Redirect_WhenGatewayUnreachable_ShowsErrorPageOutsideDevelopment()
        {
            // This is a separate host in the Production environment whose gateway URL points at
            // port 1; the test expects the failed status query to end in the error page. Disposing
            // the host at the end of the test stops it.
            using var host = Program.BuildWebHost(new[] { "--urls", "http://localhost:61497", "--WebPayUrl", "http://localhost:1/webpay", "--environment", "Production" });
            host.Start();
            var response = await Client.GetAsync("http://localhost:61497/Home/Redirect?txnref=SF1&amount=1");
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Contains("<h1>Error</h1>", await response.Content.ReadAsStringAsync());
        }
    }
}
