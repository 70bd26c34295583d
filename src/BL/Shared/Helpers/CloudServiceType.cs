/*
 * Numbers five cloud service kinds from 1; the default 0 names none.
 */
namespace CaldeZo.GarnoVan.BL.Shared.Helpers
{
    public enum CloudServiceType
    {
        CloudExchange = 1,
        VirtualServerMonitoring = 2,
        VirtualDataCenter = 3,
        VirtualDesktopIntegrationMonitoring = 4,
        CloudStorage = 5
    }
}
