/*
 * Checks the two service-log procedures against the DBConnection database. Two inserts give
 * increasing Ids, and an update by Id writes ResMessage into the first row while the second row
 * keeps NULL. Rows stay in the table after the test, so the asserts look only at the two new Ids,
 * never at row counts.
 */
using System.Collections;
using System.Configuration;
using JALVOTOR;
using MySqlConnector;
using Xunit;

namespace JALVOTOR.Tests
{
    public class ServiceLogTests
    {
        [Fact]
        public void InsertReturnsTheNewIdAndUpdateWritesTheReplyIntoThatRowOnly()
        {
            var dal = new DAL();
            var hsdt = new Hashtable();
            hsdt.Add("@RequestUri", "http://localhost/Service1.svc/ESB_FetchPolicy");
            hsdt.Add("@RequestMessage", "{\"PolicyNo\":\"2001-0004567-00\"}");
            int first = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", hsdt);
            int second = dal.execute_sprc_with_return("sp_TPA_InsertServiceLog", hsdt);
            // The Ids only need to increase, not to be consecutive, so rows written by others in
            // between do not break the test.
            Assert.True(second > first);

            // Clearing is needed because DAL sends every key as a parameter, so leftover request
            // keys would go to SP_UpdateLogs as well.
            hsdt.Clear();
            hsdt.Add("@Id", first);
            hsdt.Add("@ResMessage", "{\"ErrCode\":\"0\"}");
            dal.execute_sprc("SP_UpdateLogs", hsdt);

            Assert.Equal(new object[] { "http://localhost/Service1.svc/ESB_FetchPolicy", "{\"PolicyNo\":\"2001-0004567-00\"}", "{\"ErrCode\":\"0\"}" }, Row(first));
            // A column that was never written reads back as DBNull.Value, not null.
            Assert.Equal(System.DBNull.Value, Row(second)[2]);
        }

        private static object[] Row(int id)
        {
            using (var connection = new MySqlConnection(ConfigurationManager.ConnectionStrings["DBConnection"].ConnectionString))
            using (var command = new MySqlCommand("SELECT RequestUri, RequestMessage, ResMessage FROM ServiceLog WHERE Id = @Id", connection))
            {
                command.Parameters.AddWithValue("@Id", id);
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    // Fails the test when no row has this Id.
                    Assert.True(reader.Read());
                    var row = new object[3];
                    reader.GetValues(row);
                    return row;
                }
            }
        }
    }
}
