/*
 * Checks the licence types. A registration whose key was not made for the machine is refused, the
 * stored licence text gives back every registration field, and the expiry date follows the
 * validity byte.
 */
using System;
using CyriVex.Security;
using Xunit;

namespace ZenleTia.Tests
{
    public class LicenceTests
    {
        const string MachineCode = "0011-2233-4455-6677-8899-AABB-CCDD-EEFF";

        [Fact]
        public void AKeyNotMadeForTheMachineIsRefused()
        {
            var licence = new LicenceEntity();
            var reg = new RegResult { mcode = MachineCode, pcode = "FFEEDDCCBBAA99887766554433221100", name = "Church" };
            bool loaded;
            // Load may either return false or throw; both count as a refusal here.
            try
            {
                loaded = licence.Load(reg);
            }
            catch (Exception)
            {
                // App.checkLicence logs the exception and holds no licence.
                loaded = false;
            }
            Assert.False(loaded);
            // A refused load leaves the licence invalid with no product code.
            Assert.False(licence.IsValid);
            Assert.Null(licence.ProductCode);
        }

        [Fact]
        public void StoredLicenceTextGivesTheRegistrationBack()
        {
            var reg = new RegResult { mcode = MachineCode, pcode = "0A0B", name = "Church", email = "bell@example.org", mobile = "12345" };
            var stored = ProductInfo.Load(ProductInfo.GetJson(reg));
            Assert.Equal((reg.mcode, reg.pcode, reg.name, reg.email, reg.mobile), (stored.mcode, stored.pcode, stored.name, stored.email, stored.mobile));
            // Text that is not a stored licence gives null instead of throwing.
            Assert.Null(ProductInfo.Load("not a stored licence"));
        }

        [Fact]
        public void ExpiryDateFollowsTheValidityCode()
        {
            // Registered 10 March 2024; the product code byte is 0, not the program's.
            DateTime Expiry(byte code) => new ProductInfo(new byte[] { 24, 3, 10, code, 1, 0, 0, 0 }).ExpiryDate;
            // With the registration date fixed, codes 1, 4, 5, 8 and 10 give one month, six
            // months, one year, five years and fifty years.
            Assert.Equal(new DateTime(2024, 4, 10), Expiry(1));
            Assert.Equal(new DateTime(2024, 9, 10), Expiry(4));
            Assert.Equal(new DateTime(2025, 3, 10), Expiry(5));
            Assert.Equal(new DateTime(2029, 3, 10), Expiry(8));
            Assert.Equal(new DateTime(2074, 3, 10), Expiry(10));
            // Code 0 gives the registration date itself.
            Assert.Equal(new DateTime(2024, 3, 10), Expiry(0));
            // The test expects the code 10 licence to be invalid even though its expiry lies fifty
            // years ahead.
            Assert.False(new ProductInfo(new byte[] { 24, 3, 10, 10, 1, 0, 0, 0 }).IsValid);
        }
    }
}
