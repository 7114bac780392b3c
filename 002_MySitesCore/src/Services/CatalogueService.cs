/*
 * Builds the catalogue and language-list requests and hands them to CatalogueRestService together
 * with callbacks, so results arrive through success or error rather than as a return value. The
 * language code is inserted into the catalogue file name, and both requests share one cancellation
 * token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Newtonsoft.Json;

namespace MySites.Core.Services
{
    public class CatalogueService
    {
        private readonly CatalogueRestService _catalogueRestService;

        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();

        public CatalogueService()
        {
            _catalogueRestService = new CatalogueRestService();
        }

        public void GetCatalogueAsync(string language, Action<List<Catalogue>> success, Action<Exception> error)
        {
            var cataloguesUrl = string.Format("http://catalogue-host.example/catalogue/mysites.{0}.json", language);

            // MakeRequest is given the element type, while success receives a list of that type.
            _catalogueRestService.MakeRequest<Catalogue>(cataloguesUrl, "GET", success, error, _cancellationTokenSource.Token);
        }

        public void GetLanguagesAsync(Action<List<string>> success, Action<Exception> error)
        {
            var cataloguesUrl = "http://catalogue-host.example/catalogue/cat.lngs";

            _catalogueRestService.MakeRequest<string>(cataloguesUrl, "GET", success, error, _cancellationTokenSource.Token);
        }
    }
}
