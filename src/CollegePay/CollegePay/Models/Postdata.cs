/*
 * Carries the signed request from InputSession to the Details view. minorAmount and the Split
 * amounts are major units × 100, while amount stays in major units and includes the fee.
 */
namespace CollegePay.Models
{
    public class Postdata
    {
        /// <summary>
        /// InputSession never sets this and uses its own local fee.
        /// </summary>
        public double transactionfee = 300;
        public double amount { get; set; }
        public string currency { get; set; }
        public string cust_id { get; set; }
        public string hash { get; set; }
        public string txn_ref { get; set; }
        public string site_redirect_url { get; set; }
        public string cust_name { get; set; }
        public double minorAmount { get; set; }
        public double Split1Amount { get; set; }
        public double Split2Amount { get; set; }
        public double Split3Amount { get; set; }
        public string pay_item_id { get; set; }
        public string product_id { get; set; }
       
        



    }
}
