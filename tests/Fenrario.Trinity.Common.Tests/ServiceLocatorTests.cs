/*
 * Makes a locator the static singleton, registers a service on it and resolves it through the
 * static Resolve.
 */
using System;
using System.Collections.Generic;
using Xunit;

namespace Fenrario.Trinity.Common.Tests
{
    public class ServiceLocatorTests
    {
        [Fact]
        public void ResolveFindsTheInstanceRegisteredOnTheSingletonByItsTypeArgument()
        {
            var locator = new ServiceLocator();
            ServiceLocator.SetSingletonInstance(locator);
            var service = new List<int>();

            locator.Register<IList<int>>(service);

            Assert.Same(service, ServiceLocator.Resolve<IList<int>>());
            // Registration is keyed by the type argument IList<int>, so a second registration
            // throws and resolving the concrete List<int> throws too.
            Assert.Throws<ApplicationException>(() => locator.Register<IList<int>>(new List<int>()));
            Assert.Throws<ApplicationException>(() => ServiceLocator.Resolve<List<int>>());
        }
    }
}
