/*
 * Form model for InputSession, which reads Name, Amount (major units) and CustomerId.
 */
using System.ComponentModel.DataAnnotations;

namespace CollegePay.Models
{
    public class Input
    {
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
        public double Amount { get; set; }
        public string CustomerId { get; set; }
        public string TxnRef { get; set; }

    }
}
