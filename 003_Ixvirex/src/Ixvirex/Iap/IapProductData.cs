/*
 * Holds a product id with its payload, and ToString renders both as JSON through JsonTools.
 */
namespace Ixvirex.Iap
{
    /// <summary>
    /// 自定義使用的儲值 Payload
    /// </summary>
    public class IapProductData
    {
        public string productId;
        public string payLoad;

        public override string ToString()
        {
            return JsonTools.ToJson(this);
        }
    }
}
