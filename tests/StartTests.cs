/*
 * Checks that the hello route answers without credentials, and that start-up leaves the default
 * user with TransactionAcPayment.ACCESS among its permissions and exactly two API keys.
 */
using System.Net;
using Xunit;

namespace TouchO2O.Tests
{
    [Collection("api")]
    public class StartTests
    {
        [Fact]
        public void Hello_answers_without_credentials()
        {
            var (status, body) = ApiFixture.Get("hello/World", authenticated: false);
            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Contains("\"Result\":\"Hello, World!\"", body);
        }

        [Fact]
        public void Start_creates_default_user_with_every_permission()
        {
            object permissions = ApiFixture.Scalar("SELECT Permissions FROM UserAuth WHERE UserName = @u", ("@u", ApiFixture.UserName));
            Assert.Contains("TransactionAcPayment.ACCESS", (string)permissions);
            // COUNT(*) comes back boxed as a long, so the expected value must be 2L; a plain int 2
            // would not compare equal.
            Assert.Equal(2L, ApiFixture.Scalar("SELECT COUNT(*) FROM ApiKey"));
        }
    }
}
