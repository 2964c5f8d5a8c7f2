/*
 * Pairs the HTTP status code with the response text of a service call.
 */
using System.Net;

namespace EvvaRex
{
    public class APIResult
    {
        public HttpStatusCode Code { get; set; }
        public string Content { get; set; }
    }
}
