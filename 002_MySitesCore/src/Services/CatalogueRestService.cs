using System;
using System.Collections.Generic;
using System.Threading;

namespace MySites.Core.Services
{
    // Placeholder: replaced wholesale by the helper that writes the web stand-in.
    public class CatalogueRestService
    {
        public void MakeRequest<T>(string url, string httpMethod, Action<List<T>> onSuccess, Action<Exception> onError, CancellationToken token)
        {
            throw new NotImplementedException();
        }
    }
}
