/*
 * Holds one API key: its id, the owning UserAuthId, key type and environment, and created, expiry
 * and cancelled times as non-nullable DateTime values.
 */
using System;

namespace SelreVik.ServiceModel.Types.UserDB
{
    #region UserAuth

    public class ApiKey
    {
        public string Id { get; set; }

        public string UserAuthId { get; set; }

        public string KeyType { get; set; }

        public string Environment { get; set; }

        public DateTime CreatedDate { get; set; }

        public DateTime ExpiryDate { get; set; }

        public DateTime CancelledDate { get; set; }
    }
    #endregion
}
