using System.Net.Http;
using System.Threading.Tasks;
using CaldeZo.GarnoVan.BL.Shared.Model;
using CaldeZo.GarnoVan.BL.Shared.Services;
using CaldeZo.GarnoVan.BL.Shared.Utils;
using Xunit;

namespace CaldeZo.GarnoVan.Tests
{
    /// <summary>
    /// Sharing the "device" collection with AppTests gives both classes the same SsoServer fixture.
    /// It also keeps xUnit from running them in parallel, which matters because ServiceUrl is
    /// static and AppTests rewrites users.json.
    /// </summary>
    [Collection("device")]
    public class BLTests
    {
        private readonly SsoServer server;

        public BLTests(SsoServer server)
        {
            this.server = server;
        }

        [Fact]
        public async Task UserServiceReadsTheUserAndRefusesAWrongPassword()
        {
            UserService.ServiceUrl = server.Url;
            var service = new UserService();

            UserInformation info = await service.GetUserInformation(new Credentials("anna", "secret".ToCharArray(), false));
            Assert.Equal("Northport", info.GetUserInformationResult.Location.City);
            Assert.Equal(4, info.GetUserInformationResult.CloudServices.Count);
            // The overload without credentials returns the very object the last successful request
            // produced.
            Assert.Same(info, service.GetUserInformation());

            await Assert.ThrowsAsync<HttpRequestException>(() => service.GetUserInformation(new Credentials("anna", "wrong".ToCharArray(), false)));
        }

        [Fact]
        public void EncryptThenDecryptGivesTheTextBackOnlyWithTheSameKey()
        {
            string encrypted = PasswordDecrypterEncrypter.Encrypt("secret", "key", "salt-of-eight");
            Assert.NotEqual("secret", encrypted);
            Assert.Equal("secret", PasswordDecrypterEncrypter.Decrypt(encrypted, "key", "salt-of-eight"));
            // Decrypting with a different key gives an empty string rather than throwing.
            Assert.Equal("", PasswordDecrypterEncrypter.Decrypt(encrypted, "other key", "salt-of-eight"));
        }
    }

    [CollectionDefinition("device")]
    public class DeviceCollection : ICollectionFixture<SsoServer>
    {
    }
}
