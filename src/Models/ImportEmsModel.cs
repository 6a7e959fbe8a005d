/*
 * Carries an import request: the endpoint, a token, and ids. Ids starts as an empty list, so it is
 * not null unless something sets it to null.
 */
using System.Collections.Generic;

namespace FennoRo.Estimate.Models
{
    public class ImportEmsModel
    {
        public string ApiEndpoint { get; set; }
        public string Token { get; set; }
        public List<int> Ids { get; set; } = new List<int>();
    }
}
