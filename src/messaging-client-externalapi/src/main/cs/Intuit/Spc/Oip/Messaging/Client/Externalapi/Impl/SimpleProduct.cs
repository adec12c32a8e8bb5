/*
 * Holds a product name and version, set through the two-argument constructor or later through the
 * read-write properties; the parameterless constructor leaves both null.
 */
using Intuit.Spc.Foundations.Primary.Logging;


namespace Intuit.Spc.Oip.Messaging.Client.Externalapi.Impl
{
  public class SimpleProduct : IProduct
  {
    private string mProductName;
    private string mProductVersion;

    private static SpcfLogger logger = SpcfLogManager.GetLogger(typeof(SimpleProduct));

    public SimpleProduct()
    {
    }

    public SimpleProduct(string pName, string pVer)
    {
      mProductName = pName;
      mProductVersion = pVer;
    }

    public virtual string ProductName
    {
      get{
        return mProductName;
      }
      set{
        mProductName = value;
      }
    }

    public virtual string ProductVersion
    {
      get{
        return mProductVersion;
      }
      set{
        mProductVersion = value;
      }
    }

  }
}
