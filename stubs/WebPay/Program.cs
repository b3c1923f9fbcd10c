// A stand-in for the Interswitch WebPay payment gateway: it records each pay request whose hash is right,
// sends the customer straight back, and answers every status query as not paid. It takes no payment.
using System.Collections.Concurrent;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Mvc;

var app = WebApplication.CreateBuilder(args).Build();
var macKey = app.Configuration["MacKey"] ?? "YOUR_MAC_KEY";
var transactions = new ConcurrentDictionary<string, (decimal Amount, DateTime Date)>();
const string NotPaid = "Not paid: this stand-in takes no payment";
string Sha512(string text) => Convert.ToHexStringLower(SHA512.HashData(Encoding.ASCII.GetBytes(text)));

app.MapPost("/webpay/pay", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    if (form["hash"] != Sha512($"{form["txn_ref"]}{form["product_id"]}{form["pay_item_id"]}{form["amount"]}{form["site_redirect_url"]}{macKey}"))
        return Results.BadRequest("The hash does not match the request.");
    transactions[form["txn_ref"]!] = (decimal.Parse(form["amount"]!, CultureInfo.InvariantCulture), DateTime.Now);
    return Results.Redirect($"{form["site_redirect_url"]}?txnref={Uri.EscapeDataString(form["txn_ref"]!)}&amount={form["amount"]}"
        + "&resp=NOT_PAID&desc=" + Uri.EscapeDataString(NotPaid));
});

app.MapGet("/webpay/api/v1/gettransaction.json", (string productid, string transactionreference, [FromHeader] string hash) =>
    hash != Sha512(productid + transactionreference + macKey)
        ? Results.Json(new { ResponseCode = "BAD_HASH", ResponseDescription = "The hash does not match the request" })
        : transactions.TryGetValue(transactionreference, out var transaction)
            ? Results.Json(new
            {
                transaction.Amount,
                CardNumber = "",
                MerchantReference = transactionreference,
                TransactionDate = transaction.Date.ToString("s"),
                ResponseCode = "NOT_PAID",
                ResponseDescription = NotPaid,
                BankCode = ""
            })
            : Results.Json(new { ResponseCode = "NOT_FOUND", ResponseDescription = "No transaction with this reference" }));

app.Run();
