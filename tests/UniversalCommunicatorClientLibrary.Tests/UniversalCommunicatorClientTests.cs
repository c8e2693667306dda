/*
 * Runs the library client against Stubs.UniversalCommunicatorServer on a loopback port picked for
 * each test. xUnit creates a new instance for every test and disposes it afterwards, so every test
 * starts with a fresh server: no shift is open and there are no receipts. Each client logs to this
 * class, which acts as a Serilog sink, so the logged message bodies can be checked. The first
 * region covers the normal jobs. The second covers a close with no open shift, a sale with no open
 * shift, a wrong token and a port with no listener.
 */
using Clients.General.HttpClient;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UniversalCommunicatorClientLibrary.Models;
using Xunit;
using Server = Stubs.UniversalCommunicatorServer;

namespace UniversalCommunicatorClientLibrary.Tests
{
    /// <summary>
    /// The client as a till program creates it, against the stand-in gateway started on a free loopback port.
    /// </summary>
    public sealed class UniversalCommunicatorClientTests : IDisposable, ILogEventSink
    {
        private const string Token = "test-token";
        /// <summary>
        /// The port is chosen once per instance, and both the server and the default client use it.
        /// </summary>
        private readonly string _address = $"http://127.0.0.1:{FreePort()}/uzpos/";
        private readonly List<string> _loggedBodies = new List<string>();
        private readonly Server _server;

        public UniversalCommunicatorClientTests()
        {
            _server = new Server(_address, Token);
            _server.Start();
        }

        public void Dispose() => _server.Dispose();

        /// <summary>
        /// Only events with a Body property are kept; the cast expects that property to be a scalar
        /// string.
        /// </summary>
        void ILogEventSink.Emit(LogEvent logEvent)
        {
            if (logEvent.Properties.TryGetValue("Body", out var body))
                _loggedBodies.Add((string)((ScalarValue)body).Value);
        }

        /// <summary>
        /// Port 0 makes the OS pick an unused port. The listener is stopped at once so the port is
        /// free for the server, or stays unanswered in the not-answering test.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Each call builds a new client and logger; by default it points at this test's server
        /// with the right token.
        /// </summary>
        private IUniversalCommunicatorClient Client(string server = null, string token = Token)
        {
            var config = UniversalCommutatorConfig.Default;
            config.Server = server ?? _address;
            config.Token = token;
            var logger = new LoggerConfiguration().WriteTo.Sink(this).CreateLogger();
            return new UniversalCommunicatorClient(new HttpClientFabric(logger), logger, config);
        }

        /// <summary>
        /// Items total 500000 + 1200000 = 1700000; callers split the payment between cash and card,
        /// for example 1000000 + 700000.
        /// </summary>
        private static SaleRequest Sale(long cash, long card) => new SaleRequest
        {
            CompanyName = "Company",
            CompanyAddress = "Address",
            CompanyInn = "123456789",
            SaleParams = new SaleParams
            {
                Items = new List<SaleItem> { new SaleItem { Name = "Bread", Price = 500000, Amount = 1 }, new SaleItem { Name = "Milk", Price = 1200000, Amount = 1 } },
                ReceivedCash = cash,
                ReceivedCard = card
            }
        };

        #region Jobs

        [Fact]
        public void CheckStatus_GatewayAnswers_IsTrue() => Assert.True(Client().CheckStatus());

        [Fact]
        public void GetVersion_ReturnsTheGatewayVersion() => Assert.Equal(Server.Version, Client().GetVersion());

        [Fact]
        public void CasheNumber_ReturnsTheTillNumber() => Assert.Equal(Server.TerminalId, Client().CasheNumber());

        [Fact]
        public void OpenZReport_OpensTheShift() => Assert.True(Client().OpenZReport());

        [Fact]
        public void CloseZReport_ClosesTheShift()
        {
            var client = Client();
            client.OpenZReport();

            Assert.True(client.CloseZReport());
            // After the close the server refuses sales again, so Sale must give null.
            Assert.Null(client.Sale(Sale(1700000, 0)));
        }

        [Fact]
        public void Sale_ReturnsTheReceipt()
        {
            var client = Client();
            client.OpenZReport();

            var info = client.Sale(Sale(1000000, 700000));

            // The receipt number is "1" because the receipt count + 1 is taken from this test's
            // new server, which has no receipts yet.
            Assert.Equal("1", info.ReceiptSeq);
            Assert.Equal(Server.TerminalId, info.TerminalId);
            Assert.False(string.IsNullOrEmpty(info.FiscalSign));
            Assert.True(info.IsChequeSaved);
            // The server echoes receivedCash and receivedCard from the request, so they must match
            // the payment split sent.
            Assert.Equal(1000000, info.ReceivedCash);
            Assert.Equal(700000, info.ReceivedCard);
        }

        [Fact]
        public void SaleWithException_ReturnsTheReceiptAndNoError()
        {
            var client = Client();
            client.OpenZReport();

            var result = client.SaleWithException(Sale(1700000, 0));

            Assert.Equal("1", result.Item1.ReceiptSeq);
            Assert.Null(result.Item2);
        }

        [Fact]
        public void Refund_OfASale_IsRegistered()
        {
            var client = Client();
            client.OpenZReport();
            var sale = client.Sale(Sale(1700000, 0));
            var refund = new RefundSaleRequest
            {
                CompanyName = "Company",
                CompanyAddress = "Address",
                CompanyInn = "123456789",
                Information = new RefundInformation { TerminalId = sale.TerminalId, ReceiptSeq = sale.ReceiptSeq, DateTime = sale.DateTime, FiscalSign = sale.FiscalSign }
            };

            // The refund succeeds only because its ReceiptSeq matches the receipt the sale above
            // stored on this server.
            Assert.True(client.Refund(refund));
        }

        #endregion

        #region Rules and error paths

        [Fact]
        public void CloseZReport_NoShiftOpen_IsTrue() => Assert.True(Client().CloseZReport());

        [Fact]
        public void Sale_NoShiftOpen_GivesNoReceipt()
        {
            var client = Client();

            // Both sale calls must give no receipt while the server refuses sales without an open
            // shift.
            Assert.Null(client.Sale(Sale(1700000, 0)));
            Assert.Null(client.SaleWithException(Sale(1700000, 0)).Item1);
        }

        [Fact]
        public void GatewayRefusesTheToken_JobsFail()
        {
            // The server checks the token before it looks at the method, so every job gets
            // ERROR_INVALID_TOKEN.
            var client = Client(token: "wrong-token");

            Assert.False(client.CheckStatus());
            Assert.False(client.OpenZReport());
            Assert.False(client.CloseZReport());
            Assert.False(client.Refund(new RefundSaleRequest()));
        }

        [Fact]
        public void GatewayNotAnswering_JobsFailAndSaleWithExceptionGivesTheError()
        {
            var port = FreePort();
            // Nothing listens on the freed port, so each request fails to connect.
            var client = Client($"http://127.0.0.1:{port}/uzpos/");

            Assert.False(client.CheckStatus());
            Assert.False(client.OpenZReport());
            Assert.Null(client.Sale(Sale(1700000, 0)));
            Assert.Null(client.CasheNumber());
            Assert.Null(client.GetVersion());
            var result = client.SaleWithException(Sale(1700000, 0));
            Assert.Null(result.Item1);
            // The error text that SaleWithException returns must name the unreachable address.
            Assert.Contains($"127.0.0.1:{port}", result.Item2);
        }

        [Fact]
        public void Traffic_IsLoggedWithTheTokenMasked()
        {
            Client().CheckStatus();

            // The logged request body must show the token masked as *** and written just before
            // the method field.
            Assert.Contains(_loggedBodies, m => m.Contains("\"token\":\"***\",\"method\":\"checkStatus\""));
            Assert.Contains(_loggedBodies, m => m.Contains("\"error\":false"));
            // The real token must not appear in any logged body, request or response.
            Assert.DoesNotContain(_loggedBodies, m => m.Contains(Token));
        }

        #endregion
    }
}
