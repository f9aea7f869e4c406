using System;
using System.IO;
using Xunit;

namespace CALLAZA.Base.Tests
{
    public class StartTests
    {
        [Fact]
        public void AddOnStartsOnTheRunningClient()
        {
            using (Host host = new Host())
            {
                Assert.True(host.AddOn.CALLAZA_p_SboCompany.Connected);
                Assert.Equal("Test Company", host.AddOn.CALLAZA_p_CompanyName);
                Assert.Equal("EN", CALLAZA_Lang.CALLAZA_p_MessagesLng);
                Assert.Equal("0020123456", host.AddOn.CALLAZA_p_SBOInstallationNumber);
                Assert.Equal("K1234567890", host.AddOn.CALLAZA_p_SBOHardwareKeyNumber);
                Assert.True(host.AddOn.CALLAZA_p_RegisteredItemEvent);
                Assert.Equal("", host.User.Text);
            }
        }
    }
}
