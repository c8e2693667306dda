/*
 * Phone and card number sent with a sale as extraInfo.
 */
namespace UniversalCommunicatorClientLibrary.Models
{
    public class SaleExstraInfo
    {
        public string PhoneNumber { get; set; }
        public string CardNumber { get; set; }
    }
}
