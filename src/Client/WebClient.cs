/*
 * Sends JSON requests carrying an api-key header to HTTP addresses and turns each JSON reply into
 * a dynamic object. Each of Post, Put, Get and Delete builds its own request and writes a success
 * or failure entry through IntegrationLog, tagged with the module name. When a reply carries an
 * error status, the method reads its body and passes it to ProcessError, which throws
 * IntegrationException. Calls share no state beyond the module name, key and endpoint set in the
 * constructor. When no reply arrives at all, Put, Get and Delete throw, while Post logs and
 * returns null.
 */
using CALRIBEX.LANVARO.Integration.Logging;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;

namespace CALRIBEX.LANVARO.Integration.Client
{
    /// <summary>
    /// The three fields are set once in the constructor and read by every request method. Each call
    /// otherwise starts from a fresh System.Net.WebClient or WebRequest, so no headers carry over
    /// between calls.
    /// </summary>
    public class WebClient
    {
        /// <summary>
        /// The values are stored as given, with no checks. Callers pass a full URL to each verb,
        /// and the stored endpoint is only handed back through Endpoint.
        /// </summary>
        public WebClient(string module, string endpoint, string apiKey)
        {
            _module = module;
            _apiKey = apiKey;
            _endpoint = endpoint;
        }

        public string Endpoint => _endpoint;

        /// <summary>
        /// The content is serialized before the try, so a serialization error propagates with no
        /// log entry. A reply with an error status ends in IntegrationException from ProcessError.
        /// With no reply, the failure is logged and null is returned instead of an exception being
        /// thrown.
        /// </summary>
        public virtual object Post(string url, object content)
        {
            using (var client = new System.Net.WebClient())
            {
                var data = JsonConvert.SerializeObject(content);
                try
                {
                    client.Headers["api-key"] = _apiKey;
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    // UploadString throws WebException on an error status code, which sends 4xx
                    // and 5xx replies to the catch below with ex.Response set.
                    var response = client.UploadString(url, "POST", data);
                    // Parsing comes before logging, so a success reply that is not JSON throws
                    // here and no success entry is written.
                    var responseObject = JsonConvert.DeserializeObject<dynamic>(response);
                    IntegrationLog.LogSuccess(_module, Logging.CallDirection.Outgoing, "POST", url, data, response);
                    return responseObject;
                }
                catch (WebException ex)
                {
                    // When a response object exists, its body holds the server's error text;
                    // otherwise the string stays null and the no-reply branch runs.
                    string response = ex.Response != null ? new StreamReader(ex.Response.GetResponseStream()).ReadToEnd() : null;
                    if (response != null)
                    {
                        // Logged first because parsing throws on a reply that is not JSON and
                        // ProcessError always throws, so the failure entry would otherwise never be written.
                        IntegrationLog.LogFailure(_module, Logging.CallDirection.Outgoing, "POST", url, data, response);
                        var responseObject = JsonConvert.DeserializeObject<dynamic>(response);
                        this.ProcessError(responseObject);
                        return responseObject;
                    }
                    else
                    {
                        IntegrationLog.LogFailure(_module, Logging.CallDirection.Outgoing, "POST", url, data, null);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Works like Post, except that a request with no reply throws IntegrationException instead
        /// of returning null.
        /// </summary>
        public virtual object Put(string url, object content)
        {
            using (var client = new System.Net.WebClient())
            {
                var data = JsonConvert.SerializeObject(content);
                try
                {
                    client.Headers["api-key"] = _apiKey;
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    var response = client.UploadString(url, "PUT", data);
                    var responseObject = JsonConvert.DeserializeObject<dynamic>(response);
                    IntegrationLog.LogSuccess(_module, Logging.CallDirection.Outgoing, "PUT", url, data, response);
                    return responseObject;
                }
                catch (WebException ex) when (ex.Response == null)
                {
                    // No reply was received, such as a connection failure.
                    IntegrationLog.LogFailure(_module, Logging.CallDirection.Outgoing, "PUT", url, data, null);
                    // The original WebException is kept as the inner exception, so callers see
                    // IntegrationException both when no reply arrives and when an error reply
                    // arrives.
                    throw new IntegrationException(ex.Message, ex);
                }
                catch (WebException ex)
                {
                    // Only reached when ex.Response is set, because the filtered catch above takes
                    // the no-reply case. The body is logged before parsing so that a reply that is
                    // not JSON is still recorded.
                    string response = new StreamReader(ex.Response.GetResponseStream()).ReadToEnd();
                    IntegrationLog.LogFailure(_module, Logging.CallDirection.Outgoing, "PUT", url, data, response);
                    var responseObject = JsonConvert.DeserializeObject<dynamic>(response);
                    this.ProcessError(responseObject);
                    return responseObject;
                }
            }
        }

        /// <summary>
        /// Sends no body, so the log records an empty string as the request data.
        /// </summary>
        public virtual object Get(string url)
        {
            using (var client = new System.Net.WebClient())
            {
                try
                {
                    client.Headers["api-key"] = _apiKey;
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    // DownloadString issues a GET and, like UploadString, throws WebException on
                    // an error status.
                    var response = client.DownloadString(url);
                    var responseObject = JsonConvert.DeserializeObject<dynamic>(response);
                    IntegrationLog.LogSuccess(_module, Logging.CallDirection.Outgoing, "GET", url, String.Empty, response);
                    return responseObject;
                }
                catch (WebException ex) when (ex.Response == null)
                {
                    // No reply was received, such as a connection failure.
                    IntegrationLog.LogFailure(_module, Logging.CallDirection.Outgoing, "GET", url, String.Empty, null);
                    throw new IntegrationException(ex.Message, ex);
                }
                catch (WebException ex)
                {
                    // As in Put, ex.Response is non-null here because the filtered catch above
                    // handles the case with no reply.
                    string response = new StreamReader(ex.Response.GetResponseStream()).ReadToEnd();
                    IntegrationLog.LogFailure(_module, Logging.CallDirection.Outgoing, "GET", url, String.Empty, response);
                    var responseObject = JsonConvert.DeserializeObject<dynamic>(response);
                    this.ProcessError(responseObject);
                    return responseObject;
                }
            }
        }

        /// <summary>
        /// Returns nothing: success means returning normally, and each WebException ends in
        /// IntegrationException. A success reply that is not JSON throws from parsing before the
        /// success entry is logged.
        /// </summary>
        public virtual void Delete(string url)
        {
            try
            {
                // WebRequest.Create picks the request type from the URL scheme. For http or https
                // it returns an HttpWebRequest, whose GetResponse throws WebException on an error
                // status.
                var request = WebRequest.Create(url);
                request.Method = "DELETE";
                request.ContentType = "application/json";
                request.Headers["api-key"] = _apiKey;

                // Get the stream containing content returned by the server.  
                // The using block ensures the stream is automatically closed. 
                using (Stream dataStream = request.GetResponse().GetResponseStream())
                {
                    // Open the stream using a StreamReader for easy access.  
                    using (StreamReader reader = new StreamReader(dataStream))
                    {
                        // Read the content.  
                        string responseFromServer = reader.ReadToEnd();
                        var responseObject = JsonConvert.DeserializeObject<dynamic>(responseFromServer);
                        IntegrationLog.LogSuccess(_module, Logging.CallDirection.Outgoing, "DELETE", url, String.Empty, responseFromServer);
                    }
                }
            }
            catch (WebException ex) when (ex.Response == null)
            {
                // No reply was received, such as a connection failure.
                IntegrationLog.LogFailure(_module, Logging.CallDirection.Outgoing, "DELETE", url, String.Empty, null);
                throw new IntegrationException(ex.Message, ex);
            }
            catch (WebException ex)
            {
                using (Stream dataStream = ex.Response.GetResponseStream())
                {
                    // Open the stream using a StreamReader for easy access.  
                    using (StreamReader reader = new StreamReader(dataStream))
                    {
                        // Read the content.  
                        string responseFromServer = reader.ReadToEnd();
                        // Logging comes before parsing, so the server's text is recorded even when
                        // it is not JSON.
                        IntegrationLog.LogFailure(_module, Logging.CallDirection.Outgoing, "DELETE", url, String.Empty, responseFromServer);
                        var responseObject = JsonConvert.DeserializeObject<dynamic>(responseFromServer);
                        this.ProcessError(responseObject);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Sent as the api-key header on every request.
        /// </summary>
        string _apiKey;
        string _endpoint;
        /// <summary>
        /// Passed as the first argument to every IntegrationLog call, so log entries can be told
        /// apart by module.
        /// </summary>
        string _module;

        /// <summary>
        /// Although declared void, this method always throws, so it ends every error-reply path in
        /// the verbs.
        /// </summary>
        void ProcessError(dynamic response)
        {
            // Reads the reply shaped as {"errors":{"title":..,"details":..}}; for example, title
            // "Not Found" and details "No order" give the message "Not Found:No order". An empty
            // reply or one without that object leaves both parts empty.
            throw new IntegrationException(String.Format("{0}:{1}", response?.errors?.title, response?.errors?.details));
        }
    }
}
