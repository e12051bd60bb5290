namespace Weldefen.Coolendar2InstallerApi.Configuration
{
    /// <summary>
    /// 제품 정보 추상 클래스
    /// </summary>
    public abstract class ProductInfo
    {
        /// <summary>
        /// 회사 이름
        /// </summary>
        public const string CompanyName = "Melmemex";

        /// <summary>
        /// ProductInfo 객체를 초기화한다.
        /// </summary>
        protected ProductInfo() { }
    }
}
