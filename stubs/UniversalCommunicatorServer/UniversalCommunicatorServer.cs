// A stand-in for the Universal Communicator fiscal gateway, which drives a fiscal module and can't be had here.
// One POST address taking JSON { "token", "method", ... }; it keeps the shift and the receipts in memory
// and answers each method from what it is sent and from that state.
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace Stubs
{
    public sealed class UniversalCommunicatorServer : IDisposable
    {
        public const string TerminalId = "UZ191211501001";
        public const string Version = "1.0.0-stand-in";

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _token;
        private readonly HashSet<string> _receipts = new HashSet<string>();
        private bool _shiftOpen;

        public UniversalCommunicatorServer(string prefix, string token)
        {
            _listener.Prefixes.Add(prefix);
            _token = token;
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(Listen);
        }

        public void Dispose() => _listener.Close();

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }

                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    var request = JsonNode.Parse(reader.ReadToEnd());
                    var answer = Answer(request).ToJsonString();
                    Console.WriteLine($"{request?["method"]}: {answer}");
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(answer));
                    context.Response.Close();
                }
            }
        }

        private JsonObject Answer(JsonNode request)
        {
            lock (_receipts)
            {
                if ((string)request?["token"] != _token)
                    return Error("ERROR_INVALID_TOKEN");

                switch ((string)request["method"])
                {
                    case "checkStatus":
                        return Success("OK");
                    case "setCashNumber":
                        return Success(TerminalId);
                    case "getVersion":
                        return Success(Version);
                    case "openZreport":
                        _shiftOpen = true;
                        return Success("ZREPORT_OPENED");
                    case "closeZreport":
                        if (!_shiftOpen)
                            return Error("ERROR_ZREPORT_IS_NOT_OPEN");
                        _shiftOpen = false;
                        return Success("ZREPORT_CLOSED");
                    case "sale":
                        return _shiftOpen ? Sale(request) : Error("ERROR_ZREPORT_IS_NOT_OPEN");
                    case "refund":
                        if (!_shiftOpen)
                            return Error("ERROR_ZREPORT_IS_NOT_OPEN");
                        return _receipts.Contains((string)request["refundInfo"]?["receiptSeq"] ?? "")
                            ? Success("REFUND_REGISTERED")
                            : Error("ERROR_RECEIPT_NOT_FOUND");
                    default:
                        return Error("ERROR_UNKNOWN_METHOD");
                }
            }
        }

        private JsonObject Sale(JsonNode request)
        {
            var receiptSeq = (_receipts.Count + 1).ToString();
            var dateTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            var fiscalSign = SHA256.HashData(Encoding.UTF8.GetBytes(TerminalId + receiptSeq + dateTime + request["params"]?.ToJsonString()));
            _receipts.Add(receiptSeq);

            var answer = Success("");
            answer["info"] = new JsonObject
            {
                ["terminalId"] = TerminalId,
                ["receiptSeq"] = receiptSeq,
                ["fiscalSign"] = Convert.ToHexString(fiscalSign, 0, 6),
                ["dateTime"] = dateTime,
                ["isChequeSaved"] = true,
                ["receivedCash"] = (long?)request["params"]?["receivedCash"] ?? 0,
                ["receivedCard"] = (long?)request["params"]?["receivedCard"] ?? 0,
            };
            return answer;
        }

        private static JsonObject Success(string message) => new JsonObject { ["error"] = false, ["message"] = message };

        private static JsonObject Error(string message) => new JsonObject { ["error"] = true, ["message"] = message };
    }
}
