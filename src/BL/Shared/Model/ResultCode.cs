/*
 * Outcome codes; each name is also looked up as a string resource.
 */
namespace CaldeZo.GarnoVan.BL.Shared.Model
{
    public enum ResultCode
    {
        OK = 0,
        AccountSuspended = 1
    }
}
