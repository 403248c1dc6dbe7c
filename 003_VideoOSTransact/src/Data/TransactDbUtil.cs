/*
 * Stores transactions through stored procedures. InsertTransaction creates a transaction for a
 * source and returns its id. InsertTransactionLine then adds numbered lines under that id, and
 * SetCompletedTransaction later marks it complete. Each call builds its own TransactDbHandler and
 * command. Failures while executing are logged and returned as -1 or false instead of being
 * thrown.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;

namespace VideoOS.Transact.Data
{
    /// <summary>
    /// Utility class with general TransactDb operations
    /// </summary>
    public class TransactDbUtil
    {
        /// <summary>
        /// The private constructor keeps the class static-only, so every member is called on the
        /// type itself.
        /// </summary>
        private TransactDbUtil()
        {
        }

        #region Internal methods

        internal static int InsertTransaction(Guid sourceId)
        {
            Int32 result = -1;

            try
            {
                TransactDbParameter[] parameters = {new TransactDbParameter("@sourceid", sourceId)};

                TransactDbHandler handler = new TransactDbHandler();
                SqlCommand cmd = handler.CreateProcedureCommand("mst_sp_InsertTransaction", parameters);
                // The procedure's scalar result is the new transaction id. A null or non-integer
                // result makes the cast throw, which lands in the catch and yields -1.
                result = (Int32) handler.ExecuteScalar(cmd);
            }
            catch (Exception ex)
            {
                result = -1;
                TransactLogger.LogException("Failed to insert transaction", ex);
            }

            return result;
        }

        internal static int InsertTransactionLine(Guid sourceId, Int32 transactionId, Int32 lineNumber,
            ref DateTime lineTime, string lineTypeAsString, string receiptText)
        {
            Int32 result = -1;

            // These parameters, and the command below, are built outside the try. Exceptions from
            // them reach the caller instead of becoming -1.
            TransactDbParameter[] parameters = {
                                                   new TransactDbParameter("@SourceId", sourceId),
                                                   new TransactDbParameter("@TransactionId", transactionId),
                                                   new TransactDbParameter("@LineNumber", lineNumber),
                                                   new TransactDbParameter("@LineTime", lineTime),
                                                   new TransactDbParameter("@LineType", lineTypeAsString),
                                                   new TransactDbParameter("@ReceiptText", receiptText)
                                               };

            TransactDbHandler handler = new TransactDbHandler();
            SqlCommand cmd = handler.CreateProcedureCommand("mst_sp_InsertTransactionLine", parameters);

            try
            {
                SqlDataReader reader = handler.ExecuteReader(cmd);
                // Only the first row is used. If there is none, reading NewId throws and the
                // method returns -1.
                reader.Read();

                result = (Int32) reader["NewId"];
                // Because lineTime is passed by ref, the caller's value is replaced with the
                // LineTime column the procedure returns.
                lineTime = (DateTime) reader["LineTime"];

                reader.Close();
            }
            catch (Exception ex)
            {
                result = -1;
                TransactLogger.LogException("Failed to store transaction line", ex);
            }
            finally
            {
                if (handler != null)
                {
                    // Runs on both success and failure, so the reader's connection is released
                    // either way.
                    handler.CloseConnection();
                }
            }

            return result;
        }

        #endregion

        /// <summary>
        /// Sets the transaction status to transaction.complete
        /// </summary>
        public static Boolean SetCompletedTransaction(Int32 transactionId)
        {
            bool result = true;

            try
            {
                TransactDbParameter[] parameters = {new TransactDbParameter("@transactionid", transactionId)};

                TransactDbHandler handler = new TransactDbHandler();
                SqlCommand cmd = handler.CreateProcedureCommand("mst_sp_SetCompletedTransaction", parameters);
                int effectedRows = handler.ExecuteNonQuery(cmd);
                // Zero affected rows still counts as success. Only a negative count gives false;
                // ADO.NET returns -1 when the procedure suppresses row counts.
                if (effectedRows < 0)
                {
                    result = false;
                }
            }
            catch (Exception ex)
            {
                result = false;
                TransactLogger.LogException("Failed Set transaction status to 'Completed'", ex);
            }

            return result;
        }
    }
}
