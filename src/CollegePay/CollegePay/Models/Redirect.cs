/*
 * Redirect binds values sent back to Home/Redirect; only txnref and amount are read to build the
 * status query. webpayResponse is filled from the JSON reply.
 */
namespace CollegePay.Models
{
    public class Redirect
    {
        public decimal amount { get; set; }
        public string retRef { get; set; }
        public string desc { get; set; }
        public string cardNum { get; set; }
        public string txnref { get; set; }
        public string payRef { get; set; }
        public string resp { get; set; }
        public string mac { get; set; }
        public decimal apprAmt { get; set; }
        /// <summary>
        /// Set after binding, from the deserialized reply. Json.NET matches property names ignoring
        /// case.
        /// </summary>
        public webpayResponse response { get; set; }


    }
    public class webpayResponse
    {
        public decimal Amount { get; set; }
        public string CardNumber { get; set; }
        public string MerchantReference { get; set; }
        public string TransactionDate { get; set; }
        public string ResponseDescription { get; set; }
        public string ResponseCode { get; set; }
        public string BankCode { get; set; }


    }


}
