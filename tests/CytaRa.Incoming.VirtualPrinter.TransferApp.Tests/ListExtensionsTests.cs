using System.Collections.Generic;
using System.Linq;
using CytaRa.Incoming.VirtualPrinter.TransferApp.Helpers;
using Xunit;

// The tests share the registry and the data folders, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CytaRa.Incoming.VirtualPrinter.TransferApp.Tests
{
    public class ListExtensionsTests
    {
        [Fact]
        public void Split_GivesFullBatchesThenTheRest()
        {
            var batches = new List<int> { 1, 2, 3, 4, 5 }.Split(2).ToList();

            Assert.Equal(new[] { 2, 2, 1 }, batches.Select(x => x.Count));
            Assert.Equal(new[] { 1, 2, 3, 4, 5 }, batches.SelectMany(x => x));
        }
    }
}
