/*
 * Takes a payer's name, amount and customer id, splits the amount 60/20/20 into split amounts,
 * adds a fixed fee, signs the request with SHA-512 and redirects to Details, which shows the
 * payment data. On return to Home/Redirect, a second hash over product id and reference signs a
 * status query to the configured WebPayUrl. The JSON reply is placed on the model for the view.
 */
using Microsoft.AspNetCore.Mvc;
using CollegePay.Models;
using System.Net.Http;
using Newtonsoft.Json;
using System;
using System.Text;
using System.Security.Cryptography;
using Microsoft.Extensions.Configuration;

namespace CollegePay.Controllers
{
    public class HomeController : Controller
    {
        /// <summary>
        /// Redirect reads the "WebPayUrl" base address from this.
        /// </summary>
        private readonly IConfiguration configuration;

        public HomeController(IConfiguration configuration)
        {
            this.configuration = configuration;
        }

        /// <summary>
        /// "SF" plus the first 7 hex characters of a new GUID with dashes removed, giving a
        /// 9-character reference.
        /// </summary>
        public string GenerateRef()
        {
            return "SF" + Guid.NewGuid().ToString().Replace("-", null).Substring(0, 7);
        }
        [HttpGet]
        public IActionResult Index()
        {
            return View();
        }
        /// <summary>
        /// Concatenation order must match what the receiver hashes. The double amount is formatted
        /// by the current culture, so 130000.0 becomes "130000". Output is 128 lowercase hex
        /// characters.
        /// </summary>
        public string generateHash(string transRef, string productId, string paymentItemId, double amount, string redirectUrl)
        {

            string concatString = transRef + productId + paymentItemId + amount + redirectUrl + "YOUR_MAC_KEY";
            SHA512 shaM = new SHA512Managed();
            byte[] data = shaM.ComputeHash(Encoding.ASCII.GetBytes(concatString));
            StringBuilder sb = new StringBuilder();

            foreach (byte b in data)
            {
                sb.AppendFormat("{0:x2}", b);
            }
            return sb.ToString();

        }
       
        /// <summary>
        /// Field order here is product id then reference, unlike generateHash.
        /// </summary>
        public string generateHashForStatus(string productId, string transRef, string mackey = "YOUR_MAC_KEY")
        {

            string concatString = productId + transRef + mackey;
            SHA512 shaM = new SHA512Managed();
            byte[] data = shaM.ComputeHash(Encoding.ASCII.GetBytes(concatString));
            StringBuilder sb = new StringBuilder();

            foreach (byte s in data)
            {
                sb.AppendFormat("{0:x2}", s);
            }
            return sb.ToString();

        }
        /// <summary>
        /// Rounds up to the given decimals: 60.006 with 2 places becomes 6000.6, ceiling 6001,
        /// giving 60.01. Negative inputs move toward zero.
        /// </summary>
        public static double Roundup(double input, int places)
        {
            var multiplier = Math.Pow(10, places);
            return Math.Ceiling(input * multiplier) / multiplier;
        }
        public ActionResult InputSession(CollegePay.Models.Input model)
        {
            
            string transRef = GenerateRef();
            double split1;
            double split2;
            double split3;
            double splitTotal;
            // Fee is in major units and is added only to the total, not to the splits.
            double transactionfee = 300;
            string redirectUrl = "http://localhost:61398/Home/Redirect";
            // Example Amount 100.01: the splits round up to 60.01, 20.01 and 20.01. Their total is
            // 100.03, so the branch below subtracts 0.02, leaving split3 at 19.99.
            split1 = Roundup((model.Amount * 0.6),2);
            split2 = Roundup((model.Amount * 0.2),2);
            split3 = Roundup((model.Amount * 0.2), 2);
            split3 = Roundup(split3, 2);
            splitTotal = split1 + split2 + split3;
            splitTotal = Roundup(splitTotal, 2);
            // Any rounding difference goes entirely to split3, so the three splits add back to
            // Amount.
            if (model.Amount > splitTotal)
            {
                double differences = model.Amount - splitTotal;
                split3 = differences + split3;
            }
                
            else if (model.Amount < splitTotal)
            {
                double differences = splitTotal - model.Amount;
                split3 -= differences;
            }

            // The hashed amount and minorAmount are the same value: (Amount + fee) × 100. For
            // example, 1000 becomes 130000. pay_item_id and product_id must equal the values
            // passed to generateHash.
            Postdata postdata = new Postdata
            {
                
                currency = "566",
                cust_id = model.CustomerId,
                site_redirect_url = redirectUrl,
                amount = model.Amount + transactionfee,
                hash = generateHash(transRef, "YOUR_PRODUCT_ID", "101", Math.Round((model.Amount + transactionfee) * 100), redirectUrl),
                txn_ref = transRef,
                cust_name = model.Name,
                minorAmount = Math.Round((model.Amount + transactionfee) * 100),
                pay_item_id = "101",
                product_id = "YOUR_PRODUCT_ID",
                Split1Amount = Math.Round(split1 * 100),
                Split2Amount = Math.Round(split2 * 100),
                Split3Amount = Math.Round(split3 * 100)
               


            };

            // The object becomes route values, so its properties travel in the query string and
            // are bound back into Details.
            return RedirectToAction("Details", postdata);

        }
        public ActionResult Details(CollegePay.Models.Postdata model)
        {


            return View(model);
        }
        /// <summary>
        /// Only txnref and amount from the bound model feed the status query.
        /// </summary>
        public ActionResult Redirect(CollegePay.Models.Redirect model)
        {
            string hash = generateHashForStatus("YOUR_PRODUCT_ID", model.txnref);

            using (HttpClient client = new HttpClient())
            {
                // WebPayUrl is prefixed before formatting; the placeholders fill product id,
                // amount and reference.
                var url = string.Format(configuration["WebPayUrl"] + "/api/v1/gettransaction.json?productid={0}&amount={1}&transactionreference={2}", "YOUR_PRODUCT_ID", model.amount, model.txnref);
                var request = new HttpRequestMessage(HttpMethod.Get, url);
                request.Headers.Add("hash", hash);
                // .Result blocks the request thread until the reply and its body arrive.
                var response = client.SendAsync(request);
                var responseStr = response.Result.Content.ReadAsStringAsync().Result;
                model.response = JsonConvert.DeserializeObject<webpayResponse>(responseStr);

                return View(model);

            }
        }
        /// <summary>
        /// Target of the exception handler configured outside development.
        /// </summary>
        public IActionResult Error()
        {
            return View();
        }
    }
}
