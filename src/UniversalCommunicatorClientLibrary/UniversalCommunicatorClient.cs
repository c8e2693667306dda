/*
 * Client for a fiscal gateway that uses one JSON POST protocol. Each operation sends a Request, or
 * a caller's SaleRequest, stamped with the configured Token and a method name such as "sale" or
 * "refund", to the configured Server. All operations but CheckStatus go through GetRequest, which
 * runs the call inside a Polly retry policy; each operation chooses its retry count, from none to
 * five. Public operations block on the task, catch every exception, log it, and report failure as
 * false, null or an error message, so they never throw.
 */
using UniversalCommunicatorClientLibrary.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Polly;
using Polly.Retry;
using System.Threading;

namespace UniversalCommunicatorClientLibrary
{
    public class UniversalCommunicatorClient : IUniversalCommunicatorClient
    {

        #region FiscalPrinter

        #region Log templates

        /// <summary>
        /// Serilog templates, one per operation; the single argument after a template fills
        /// {ErrorMessage}, either with one message or, in the list-building AggregateException
        /// branches, with a list of messages.
        /// </summary>
        private const string errorMessageOpenZReportTemplate = "При отправке запроса на открытие смены на Universal Communicator, произошел сбой: {ErrorMessage}";
        private const string errorMessageCloseZReportTemplate = "При отправке запроса на закрытие смены на Universal Communicator, произошел сбой: {ErrorMessage}";

        private const string errorMessageSaleTemplate = "При отправке данных для фискализации на Universal Communicator, произошел сбой: {ErrorMessage}";
        private const string errorMessageRefundTemplate = "При отправке данных для регистрации возврата на Universal Communicator, произошел сбой: {ErrorMessage}";
        private const string errorMessageStatusTemplate = "При отправке запроса статуса состояния Universal Communicator, произошел сбой: {ErrorMessage}";
        private const string errorMessageCashNumberTemplate = "При отправке запроса на получение регистрационного номера ключа Universal Communicator, произошел сбой: {ErrorMessage}";
        #endregion
        #endregion

        #region Services
        /// <summary>
        /// Built once in the constructor from the factory and shared by all calls.
        /// </summary>
        private readonly Clients.General.HttpClient.Interfaces.IGenericHttpClient _client;
        /// <summary>
        /// Supplies the Token stamped on every request and the Server used as both the base address
        /// and the request path.
        /// </summary>
        private readonly UniversalCommutatorConfig _setting;
        /// <summary>
        /// May be null: every log call uses ?. so logging is then skipped.
        /// </summary>
        private readonly Serilog.ILogger _logger;
        #endregion

        #region Constructors

        /// <summary>
        /// Both fabric and setting must be non-null, since fabric.Client is called and
        /// setting.Server is read here; each request gets a 10 second timeout.
        /// </summary>
        public UniversalCommunicatorClient(Clients.General.HttpClient.HttpClientFabric fabric, Serilog.ILogger logger, UniversalCommutatorConfig setting)
        {
            _logger = logger;
            _client = fabric.Client(new Clients.General.HttpClient.Models.Configurations.HttpClientOptions() { BaseUrl = setting.Server, Timeout = TimeSpan.FromSeconds(10) });
            _setting = setting;
        }
        #endregion

        /// <summary>
        /// Retries any exception up to maxRetries times with a fixed 5 second wait, then rethrows
        /// the last one; null means zero retries, a single attempt. With 5, a call makes at most 6
        /// attempts and waits 25 seconds in total between them, and each retry logs its attempt and
        /// limit, e.g. "3/5".
        /// </summary>
        private AsyncRetryPolicy GetRequestPolicyAsync(int? maxRetries = null) => Policy
             .Handle<Exception>()
             .WaitAndRetryAsync(maxRetries ?? default, _ => TimeSpan.FromSeconds(5), (ex, sleepDuration, attemptNumber, ctx) =>
             {
                 _logger?.Information("Ошибка запроса к UniversalCommunicator: {0}\r\n Повтор запроса через {1}. {2}/{3}", ex.Message, sleepDuration, attemptNumber, maxRetries);
             });
        /// <summary>
        /// Synchronous counterpart of GetRequestPolicyAsync with the same count, delay and logging.
        /// </summary>
        private RetryPolicy GetRequestPolicy(int? maxRetries = null) => Policy
             .Handle<Exception>()
             .WaitAndRetry(maxRetries ?? default, _ => TimeSpan.FromSeconds(5), (ex, sleepDuration, attemptNumber, ctx) =>
             {
                 _logger?.Information("Ошибка запроса к UniversalCommunicator: {0}\r\n Повтор запроса через {1}. {2}/{3}", ex.Message, sleepDuration, attemptNumber, maxRetries);
             });

        /// <summary>
        /// Closes the shift with up to 2 retries. It returns true when the reply has no error, or
        /// when its message contains ERROR_ZREPORT_IS_NOT_OPEN in any letter case, so a reply
        /// saying the Z report is not open still counts as success.
        /// </summary>
        public bool CloseZReport()
        {

            try
            {
                var request = new Request()
                              {
                                  Token = _setting.Token,
                                  Method = "closeZreport"
                              };

                var response = GetRequest<Response>(request, retryCount: 2).Result;
                // The inner catch turns any failure of this check into false without logging: the
                // exception thrown below, and also a null reply or a null Message on an error
                // reply.
                try
                {
                    if (response.Error && !response.Message.ToLower().Contains("ERROR_ZREPORT_IS_NOT_OPEN".ToLower()))
                        throw new HttpRequestException("Open fiscal session failed");
                }
                catch (Exception)
                {
                    return false;
                }

                return true;
            }
            catch (HttpRequestException ex)
            {
                _logger?.Information(ex, errorMessageCloseZReportTemplate, ex.Message);
                return false;
            }
            catch (AggregateException exceptions)
            {
                // Task.Result wraps failures from GetRequest in an AggregateException; the inner
                // messages are collected and logged as a list.
                var errorMessages = new List<string>();
                exceptions.InnerExceptions.ToList().ForEach(e => errorMessages.Add(e.Message));
                _logger?.Information(exceptions, errorMessageCloseZReportTemplate, errorMessages);

                return false;
            }
            catch (Exception ex)
            {
                // Any other exception is logged at Error level rather than Information.
                _logger?.Error(ex, errorMessageCloseZReportTemplate, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Posts content as JSON to the configured Server inside the retry policy and returns the
        /// deserialized body. The body is written to a captured local because the policy's lambda
        /// returns nothing. If every attempt fails, the exception propagates into the caller's
        /// task; a successful reply whose Body is null yields null.
        /// </summary>
        private async Task<T> GetRequest<T>(object content, int? retryCount = null) where T : class
        {

            T responseResult = default;

            await GetRequestPolicyAsync(retryCount).ExecuteAsync(async () =>
            {
                var response = await _client.ExecuteAsync<T>(new Clients.General.HttpClient.Models.Request()
                                                                                  {
                                                                                      Method = HttpMethod.Post,
                                                                                      ContentType = Clients.General.HttpClient.ContentType.Json,
                                                                                      Body = content,
                                                                                      Path = _setting.Server,
                                                                                  });
                responseResult = response.Body;
            });

            return responseResult;
        }
        /// <summary>
        /// Открывает фискальный день
        /// </summary>
        /// <returns></returns>
        public bool OpenZReport()
        {
            try
            {
                var request = new Request()
                              {
                                  Token = _setting.Token,
                                  Method = "openZreport"
                              };

                // retryCount 0 means a single attempt with no retry; a null reply throws on the
                // next line and ends in the general catch as false.
                var response = GetRequest<Response>(request, retryCount: 0).Result;

                return !response.Error;
            }
            catch (HttpRequestException ex)
            {
                _logger?.Information(ex, errorMessageOpenZReportTemplate, ex.Message);
                return false;
            }
            catch (AggregateException exceptions)
            {
                var errorMessages = new List<string>();
                exceptions.InnerExceptions.ToList().ForEach(e => errorMessages.Add(e.Message));
                _logger?.Information(exceptions, errorMessageOpenZReportTemplate, errorMessages);
                return false;
            }
            catch (Exception ex)
            {
                _logger?.Error(ex, errorMessageOpenZReportTemplate, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Like Sale, but with up to 5 retries and returning the reason with the result: (info,
        /// null) on success, (null, message) on failure. It sets Token and Method on the caller's
        /// request.
        /// </summary>
        public Tuple<SaleResponseInfo, string> SaleWithException(SaleRequest request)
        {
            try
            {
                request.Token = _setting.Token;
                request.Method = "sale";

                // GetAwaiter().GetResult() rethrows the original exception instead of wrapping it,
                // so an HttpRequestException from the last attempt reaches the first catch and its
                // message is returned.
                var response = GetRequest<SaleResponse>(request, retryCount: 5).ConfigureAwait(false).GetAwaiter().GetResult();

                return new Tuple<SaleResponseInfo, string>(response.SaleResponseInfo, null);
            }
            catch (HttpRequestException ex)
            {
                _logger?.Information(ex, errorMessageSaleTemplate, ex.Message);
                return new Tuple<SaleResponseInfo, string>(null, ex.Message);
            }
            catch (AggregateException exceptions)
            {
                // Inner messages are joined with ";", e.g. two failures with messages a and b give
                // "a;b".
                var errorMessages = string.Join(";", exceptions.InnerExceptions.Select(s => s.Message));
                _logger?.Information(exceptions, errorMessageSaleTemplate, errorMessages);
                return new Tuple<SaleResponseInfo, string>(null, errorMessages);
            }
            catch (Exception ex)
            {
                _logger?.Error(ex, errorMessageSaleTemplate, ex.Message);
                return new Tuple<SaleResponseInfo, string>(null, ex.Message);
            }
        }

        /// <summary>
        /// Sends a sale with no retries, GetRequest's default, and returns the receipt info; it
        /// returns null on any failure or when the reply carries no info. Token and Method on the
        /// caller's request are overwritten.
        /// </summary>
        public SaleResponseInfo Sale(SaleRequest request)
        {
            try
            {
                request.Token = _setting.Token;
                request.Method = "sale";

                // Task.Result wraps failures in AggregateException, so they are logged through the
                // AggregateException branch.
                var response = GetRequest<SaleResponse>(request).Result;

                return response.SaleResponseInfo;
            }
            catch (HttpRequestException ex)
            {
                _logger?.Information(ex, errorMessageSaleTemplate, ex.Message);
                return null;
            }
            catch (AggregateException exceptions)
            {
                var errorMessages = string.Join(";", exceptions.InnerExceptions.Select(s => s.Message));
                _logger?.Information(exceptions, errorMessageSaleTemplate, errorMessages);
                return null;
            }
            catch (Exception ex)
            {
                _logger?.Error(ex, errorMessageSaleTemplate, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Sends a refund with up to 5 retries and returns true only when the reply's Error flag is
        /// false; a null reply ends in the general catch as false. It overwrites Token and Method
        /// on the caller's request.
        /// </summary>
        public bool Refund(RefundSaleRequest request)
        {
            try
            {
                request.Token = _setting.Token;
                request.Method = "refund";

                var response = GetRequest<Response>(request, retryCount: 5).Result;

                return !response.Error;
            }
            catch (HttpRequestException ex)
            {
                _logger?.Information(ex, errorMessageRefundTemplate, ex.Message);
                return false;
            }
            catch (AggregateException exceptions)
            {
                var errorMessages = new List<string>();
                exceptions.InnerExceptions.ToList().ForEach(e => errorMessages.Add(e.Message));
                _logger?.Information(exceptions, errorMessageRefundTemplate, errorMessages);
                return false;
            }
            catch (Exception ex)
            {
                _logger?.Error(ex, errorMessageRefundTemplate, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Sends setCashNumber once, without retries, and returns the reply's Message as the
        /// result, or null on failure.
        /// </summary>
        public string CasheNumber()
        {
            try
            {
                var request = new Request()
                              {
                                  Method = "setCashNumber",
                                  Token = _setting.Token
                              };

                var result = GetRequest<Response>(request).Result;

                return result.Message;
            }
            catch (HttpRequestException ex)
            {
                _logger?.Information(ex, errorMessageCashNumberTemplate, ex.Message);
                return null;
            }
            catch (AggregateException exceptions)
            {
                var errorMessages = new List<string>();
                exceptions.InnerExceptions.ToList().ForEach(e => errorMessages.Add(e.Message));
                _logger?.Information(exceptions, errorMessageCashNumberTemplate, errorMessages);
                return null;
            }
            catch (Exception ex)
            {
                _logger?.Error(ex, errorMessageCashNumberTemplate, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Calls the HTTP client directly, bypassing GetRequest and its retry policy, so status is
        /// checked with exactly one attempt and no retry logging; a null Body ends in the general
        /// catch as false.
        /// </summary>
        public bool CheckStatus()
        {
            try
            {
                var request = new Request()
                              {
                                  Method = "checkStatus",
                                  Token = _setting.Token
                              };

                var result = _client.ExecuteAsync<Response>(new Clients.General.HttpClient.Models.Request()
                                                                                          {
                                                                                              Method = HttpMethod.Post,
                                                                                              ContentType = Clients.General.HttpClient.ContentType.Json,
                                                                                              Body = request,
                                                                                              Path = _setting.Server
                                                                                          }).Result;

                return !result.Body.Error;
            }
            catch (HttpRequestException ex)
            {
                _logger?.Information(ex, errorMessageStatusTemplate, ex.Message);
                return false;
            }
            catch (AggregateException exceptions)
            {
                var errorMessages = new List<string>();
                exceptions.InnerExceptions.ToList().ForEach(e => errorMessages.Add(e.Message));
                _logger?.Information(exceptions, errorMessageStatusTemplate, errorMessages);
                return false;
            }
            catch (Exception ex)
            {
                _logger?.Error(ex, errorMessageStatusTemplate, ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Sends getVersion once, without retries, and returns the reply's Message, or null on any
        /// failure.
        /// </summary>
        public string GetVersion()
        {
            try
            {
                var request = new Request()
                              {
                                  Method = "getVersion",
                                  Token = _setting.Token
                              };

                var response = GetRequest<Response>(request).Result;

                return response.Message;
            }
            catch (HttpRequestException ex)
            {
                _logger?.Information(ex, errorMessageCashNumberTemplate, ex.Message);
                return null;
            }
            catch (AggregateException exceptions)
            {
                var errorMessages = new List<string>();
                exceptions.InnerExceptions.ToList().ForEach(e => errorMessages.Add(e.Message));
                _logger?.Information(exceptions, errorMessageCashNumberTemplate, errorMessages);
                return null;
            }
            catch (Exception ex)
            {
                _logger?.Error(ex, errorMessageCashNumberTemplate, ex.Message);
                return null;
            }
        }
    }
}
