/*
 * Holds an OAuth token pair read from JSON and stored as a database row. Id, client credentials
 * and application type are excluded from JSON and set by the program. The application type is what
 * rows are selected by.
 */
using Dapper.Contrib.Extensions;
using PelneRel.Database.Models;
using Newtonsoft.Json;
using System;

namespace PelneRel.Api.Models
{
    public class OauthToken
    {
        [JsonIgnore]
        [Key]
        public int Id { get; set; }
        [JsonProperty("accessToken")]
        public string AccessToken { get; set; }
        [JsonProperty("accessTokenExpireAt")]
        public DateTime AccessTokenExpireAt { get; set; }
        [JsonProperty("refreshToken")]
        public string RefreshToken { get; set; }
        [JsonProperty("refreshTokenExpireAt")]
        public DateTime RefreshTokenExpireAt { get; set; }
        [JsonIgnore]
        public string ClientId { get; set; }
        [JsonIgnore]
        public string ClientSecret { get; set; }
        [JsonIgnore]
        public ApplicationType ApplicationType { get; set; }
    }
}
