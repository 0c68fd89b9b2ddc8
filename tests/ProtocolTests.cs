/*
 * Writes one MessageWrap into a memory buffer with the binary, compact or JSON Thrift protocol,
 * then reads a new struct from a second buffer over the same bytes.
 */
using System;
using com.selsario.services;
using Thrift.Protocol;
using Thrift.Transport;
using Xunit;

public class ProtocolTests
{
    // A first-commit struct with every optional field set goes through each wire protocol and back.
    [Theory]
    [InlineData("binary")]
    [InlineData("compact")]
    [InlineData("json")]
    public void MessageWrapRoundTrips(string name)
    {
        // One factory serves both directions, so each case writes and reads with the same
        // protocol.
        Func<TTransport, TProtocol> open = t => name == "binary" ? new TBinaryProtocol(t) : name == "compact" ? (TProtocol)new TCompactProtocol(t) : new TJSONProtocol(t);
        MessageWrap sent = new MessageWrap(new byte[] { 1, 2, 3 }, ServiceOpp.StatusCheck);
        sent.RequestUid = "request-1";
        sent.Session = new SessionId(new byte[] { 4 }, new byte[] { 5 });
        sent.Profile = new UserProfile(new byte[] { 6 }) { DeviceId = "device", Name = "Nick", SocialId = "social" };
        sent.Env = 0;
        sent.SupportChampionship = new SupportChampionship();

        TMemoryBuffer buffer = new TMemoryBuffer();
        sent.Write(open(buffer));
        MessageWrap got = new MessageWrap();
        got.Read(open(new TMemoryBuffer(buffer.GetBuffer())));

        // Beyond the printed text, Uid and Session.Iv are compared element by element as arrays.
        Assert.Equal(sent.ToString(), got.ToString());
        Assert.Equal(sent.Uid, got.Uid);
        Assert.Equal(sent.Session.Iv, got.Session.Iv);
    }
}
