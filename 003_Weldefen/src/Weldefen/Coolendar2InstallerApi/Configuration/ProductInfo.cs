/*
 * Abstract base holding the company name constant shared by the product classes.
 */
namespace Weldefen.Coolendar2InstallerApi.Configuration
{
    public abstract class ProductInfo
    {
        protected ProductInfo()
        {
        }

        public const string CompanyName = "Melmemex";
    }
}
