/*
 * Plain data classes that RestSharp fills from the user lookup response in UserService, with
 * UserInformation as the root that wraps a single GetUserInformationResult. They hold no logic.
 * The nested objects (cloud services, storage links and location) are built only by the
 * deserializer, so any of them can be null when the response leaves it out.
 */
using System;
using System.Collections.Generic;

namespace CaldeZo.GarnoVan.BL.Shared.Model
{
    public class CloudService
    {
        public bool IsSuspended { get; set; }

        public string Link { get; set; }

        public string Name { get; set; }

        public int Type { get; set; }
    }

    public class CloudStorageAppStore
    {
        public string AndrodidLink { get; set; }

        public string WpLink { get; set; }

        public string iOSLink { get; set; }
    }

    public class CloudStorageAppUrl
    {
        public string AndroidLink { get; set; }

        public string WPLink { get; set; }

        public string iOSLink { get; set; }
    }

    public class CloudStorageInfo
    {
        public CloudStorageAppStore CloudStorageAppStore { get; set; }

        public CloudStorageAppUrl CloudStorageAppUrl { get; set; }
    }

    public class Location
    {
        public string City { get; set; }

        public int ID { get; set; }

        public int ZipCode { get; set; }
    }

    public class GetUserInformationResult
    {
        public string Address { get; set; }

        public List<CloudService> CloudServices { get; set; }

        public CloudStorageInfo CloudStorageInfo { get; set; }

        public string Email { get; set; }

        public string FirstName { get; set; }

        public int ID { get; set; }

        public string LastName { get; set; }

        public Location Location { get; set; }

        public int LocationID { get; set; }

        public string MarketplaceURL { get; set; }

        public string MobilePhone { get; set; }

        /// <summary>
        /// Unlike Credentials.Password, which is a single char array, this is a list of strings in
        /// the form the response sends it.
        /// </summary>
        public List<string> Password { get; set; }

        public string Phone { get; set; }

        public int ResultCode { get; set; }

        public string Username { get; set; }
    }

    /// <summary>
    /// Root object passed as the type argument to ExecuteTaskAsync and cached in
    /// UserService.UserInformation.
    /// </summary>
    public class UserInformation
    {
        public GetUserInformationResult GetUserInformationResult { get; set; }
    }
}
