/*
 * Tests the SmartGrid's DbConnector on an in-memory SQLite fruit table. A full load builds columns
 * from the query's fields and one row per record. A delayed load reads a screenful first and reads
 * more as later rows become active. A connection found closed is opened for the load and then
 * closed again. Each test gets a new instance with its own connection and table.
 */
using System;
using System.Data;
using Mono.Data.Sqlite;
using Renvaren.Controls.SmartGrid;
using Xunit;

namespace Renvaren.Tests.Grid
{
    public class DataConnectorTests : IDisposable
    {
        /// <summary>
        /// An in-memory database lasts only as long as its connection, so this connection stays
        /// open for the whole test.
        /// </summary>
        readonly SqliteConnection connection = new SqliteConnection("Data Source=:memory:");

        public DataConnectorTests()
        {
            connection.Open();
            using (IDbCommand create = connection.CreateCommand())
            {
                create.CommandText = "CREATE TABLE fruit (name TEXT, qty INTEGER)";
                create.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
            connection.Dispose();
        }

        void Insert(int count)
        {
            using (IDbCommand insert = connection.CreateCommand())
            {
                insert.CommandText = "INSERT INTO fruit (name, qty) VALUES (@name, @qty)";
                // The parameters are made once and refilled for each row; row i is fruit followed
                // by i, with quantity i times 10.
                SqliteParameter name = new SqliteParameter("@name");
                SqliteParameter qty = new SqliteParameter("@qty");
                insert.Parameters.Add(name);
                insert.Parameters.Add(qty);
                for (int i = 0; i < count; i++)
                {
                    name.Value = "fruit" + i;
                    qty.Value = i * 10;
                    insert.ExecuteNonQuery();
                }
            }
        }

        IDbCommand Query()
        {
            IDbCommand query = connection.CreateCommand();
            // Ordering by qty makes the row index match the insert number, so row 2 is fruit2.
            query.CommandText = "SELECT name, qty FROM fruit ORDER BY qty";
            return query;
        }

        [Fact]
        public void LoadDataMakesColumnsFromTheFieldsAndARowPerRecord()
        {
            Insert(3);
            using (GridHost host = new GridHost())
            {
                host.Grid.DbConnector.Command = Query();
                host.Grid.LoadData(true);
                host.Pump();

                Assert.Equal(new[] { "name", "qty" }, new[] { host.Grid.Columns[0].HeaderText, host.Grid.Columns[1].DataMember });
                Assert.Equal(3, host.Grid.Rows.Count);
                Assert.Equal("fruit2", host.Text(2, 0));
                Assert.Equal("20", host.Text(2, 1));
                // After a full load the connector is closed, but the test's own connection stays
                // open.
                Assert.False(host.Grid.DbConnector.IsOpen);
                Assert.Equal(ConnectionState.Open, connection.State);
            }
        }

        [Fact]
        public void DelayLoadReadsAScreenFirstAndMoreWhenRowsAreAskedFor()
        {
            Insert(100);
            using (GridHost host = new GridHost(300, 160))
            {
                host.Grid.DelayLoad = true;
                host.Grid.DbConnector.Command = Query();
                host.Grid.LoadData(true);
                host.Pump();
                int first = host.Grid.Rows.Count;
                // A 160-pixel-high grid shows only part of the 100 rows, so the first read stops
                // at 10 to 30 rows and the reader stays open.
                Assert.InRange(first, 10, 30);
                Assert.True(host.Grid.DbConnector.IsOpen);

                // Making row 60 active reads on until that row exists; making row 99 active reads
                // the last record and closes the connector.
                host.Grid.ActiveRowIndex = 60;
                Assert.InRange(host.Grid.Rows.Count, 61, 80);
                Assert.Equal("fruit60", host.Text(60, 0));

                host.Grid.ActiveRowIndex = 99;
                Assert.Equal(100, host.Grid.Rows.Count);
                Assert.False(host.Grid.DbConnector.IsOpen);
            }
        }

        [Fact]
        public void LoadDataOpensAClosedConnectionAndClosesItAtTheEnd()
        {
            using (SqliteConnection closed = new SqliteConnection("Data Source=:memory:"))
            using (GridHost host = new GridHost())
            {
                IDbCommand query = closed.CreateCommand();
                query.CommandText = "SELECT 1 AS one, 'x' AS letter";
                host.Grid.DbConnector.Command = query;
                host.Grid.LoadData(true);

                // SQLite returns the integer 1 as a long.
                Assert.Equal(ConnectionState.Closed, closed.State);
                Assert.Equal(new object[] { 1L, "x" }, (object[])host.Grid.Rows[0].Data);
            }
        }
    }
}
