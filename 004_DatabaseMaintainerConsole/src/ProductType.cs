/*
 * Lists the two products that the ACS or ADM command line argument selects.
 */
namespace DatabaseMaintainerConsole
{
  public enum ProductType
  {
    Acs,
    Adm,
  }
}
