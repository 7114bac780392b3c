using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json;

namespace MySites.Core.Services
{
    /// <summary>
    /// Downloads a JSON list for CatalogueService and hands it to a callback.
    /// </summary>
    public class CatalogueRestService
    {
        /// <summary>
        /// Returns at once; later onSuccess gets the list, or onError the failure (a status other
        /// than 200, a body that is not a JSON list of T, or cancellation).
        /// </summary>
        public async void MakeRequest<T>(string url, string httpMethod, Action<List<T>> onSuccess, Action<Exception> onError, CancellationToken token)
        {
            List<T> list;
            try
            {
                var result = await HttpUtils.SendRequest(new HttpMethod(httpMethod), new Uri(url), token).ConfigureAwait(false);
                if (result.ResponseStatusCode != HttpStatusCode.OK)
                {
                    throw new HttpRequestException(string.Format("{0} answered {1}", url, (int)result.ResponseStatusCode));
                }

                list = JsonConvert.DeserializeObject<List<T>>(result.Content);
            }
            catch (Exception e)
            {
                onError(e);
                return;
            }

            onSuccess(list);
        }
    }
}
