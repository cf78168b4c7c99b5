/*
 * Checks that the AppModule container resolves each interface in App.Interfaces and four folder
 * watchers, and that the time and network services read live values.
 */
using App.Interfaces;
using Autofac;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace App.Tests
{
    public class StartTests
    {
        [Fact]
        public void ContainerFromAppModuleResolvesEveryInterfaceAndTheFourWatchers()
        {
            using (var app = new TestApp())
            {
                AppContext.SetContainer(app.Container);

                var interfaces = typeof(ICmdService).Assembly.GetTypes()
                    .Where(type => type.IsInterface && type.Namespace == "App.Interfaces")
                    .ToList();

                // Pins the interface count, so adding or removing one in App.Interfaces means
                // updating this number.
                Assert.Equal(12, interfaces.Count);
                Assert.All(interfaces, type => Assert.NotNull(AppContext.Container.Resolve(type)));
                Assert.Equal(4, AppContext.Container.Resolve<IEnumerable<IFileSystemWatcherService>>().Count());
            }
        }

        [Fact]
        public void NetworkInterfacesAndCurrentTimeAreRead()
        {
            using (var app = new TestApp())
            {
                var before = DateTime.Now;

                // Now must fall between two DateTime.Now readings taken around it, which shows it
                // is local time.
                Assert.InRange(app.Container.Resolve<IDateTimeService>().Now, before, DateTime.Now);
                Assert.NotEmpty(app.Container.Resolve<INetworkInterfaceService>().GetAllNetworkInterfaces());
            }
        }
    }
}
