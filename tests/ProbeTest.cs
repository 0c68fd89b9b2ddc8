using Xunit;
public class ProbeTest { [Fact] public void Runs() { Assert.Equal(2, 1 + 1); } }
