using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: TestCollectionOrderer("ByName", "Game.Tests")]
[assembly: TestCaseOrderer("ByName", "Game.Tests")]

// The tests share one process-wide game (its statics live as in one run of the game): they run in the
// same order on every machine, classes and their tests by name.
public class ByName : ITestCollectionOrderer, ITestCaseOrderer
{
    public ByName(IMessageSink sink)
    {
    }

    public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
    {
        return collections.OrderBy(c => c.DisplayName, System.StringComparer.Ordinal);
    }

    public IEnumerable<T> OrderTestCases<T>(IEnumerable<T> cases) where T : ITestCase
    {
        return cases.OrderBy(c => c.TestMethod.Method.Name, System.StringComparer.Ordinal);
    }
}
