/*
 * Checks the Buypass Service without a running site. Construction reads the named section from the
 * test assembly's configuration and must fail with the exact ConfigurationErrorsException message
 * for a missing section, a missing Buypass element or a missing MerchantID. Authenticate must turn
 * an unparseable SessionCollection into a BuypassException carrying both error codes.
 */
using System.Configuration;
using galneLin.SecurityServer.Providers.Buypass;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// Error paths of the Buypass Service that need no site; the sections are in app.config.
    /// </summary>
    public class BuypassServiceTests
    {
        [Fact]
        public void MissingSectionIsRefused()
        {
            var e = Assert.Throws<ConfigurationErrorsException>(() => new Service("NoSuchSection"));
            Assert.Equal("Missing configuration section NoSuchSection", e.Message);
        }

        [Fact]
        public void SectionWithoutBuypassElementIsRefused()
        {
            var e = Assert.Throws<ConfigurationErrorsException>(() => new Service("NoBuypass"));
            Assert.Equal("Configuration section NoBuypass is missing element 'Buypass'", e.Message);
        }

        [Fact]
        public void BuypassWithoutMerchantIDIsRefused()
        {
            var e = Assert.Throws<ConfigurationErrorsException>(() => new Service("NoMerchant"));
            Assert.Equal("Missing configuration MerchantID.", e.Message);
        }

        [Fact]
        public void GarbageSessionCollectionGivesD150()
        {
            // The null section name is expected to construct without an error, so the exception
            // comes from Authenticate reading the session text.
            var e = Assert.Throws<BuypassException>(() =>
                new Service(null).Authenticate(new AuthenticateRequest { SessionCollection = "not a session" }));
            Assert.Equal(ErrorCodes.ERRORCODE1_D150, e.ErrorCode1);
            // The second code is expected in its bracketed form, exactly as shown.
            Assert.Equal("[ERR2=22028]", e.ErrorCode2);
        }
    }
}
