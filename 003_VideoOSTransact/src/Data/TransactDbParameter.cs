using System;
using System.Data;

namespace VideoOS.Transact.Data
{
    /// <summary>
    ///     Encapsulates a parameter of a db query / stored procedure
    /// </summary>
    public class TransactDbParameter
    {
        private string _name = "";
        private object _value;
        /// <summary>
        /// Defaults to String; only the type-only constructor sets another type.
        /// </summary>
        private DbType _dbType = DbType.String;

        /// <summary>
        ///     Constructs a new DBParameter instance.
        /// </summary>
        /// <param name="name">The name of the parameter - as specified in the query / stored procedure.</param>
        /// <param name="val">The parameter object.</param>
        public TransactDbParameter(string name, object val)
        {
            _name = name;
            _value = val;
        }

        /// <summary>
        ///     Constructs a new DBParameter instance.
        /// </summary>
        /// <param name="name">The name of the parameter - as specified in the query / stored procedure.</param>
        /// <param name="dbType">Parameter type (needed when the value is null and cannot indicate the type).</param>
        public TransactDbParameter(string name, DbType dbType)
        {
            _name = name;
            _value = null;
            _dbType = dbType;
        }

        /// <summary>
        ///     The name of the parameter - as it is specified in the query / stored procedure.
        /// </summary>
        /// <remarks>
        ///     A parameter must be prefixed with an '@'.
        /// </remarks>
        public string Name
        {
            get
            {
                string prefix = "";
                // The '@' prefix is added when it is missing, so "id" and "@id" name the same
                // parameter.
                if (!_name.StartsWith("@"))
                {
                    prefix = "@";
                }

                return prefix + _name;
            }
            set { _name = value; }
        }

        /// <summary>
        ///     The parameter value.
        /// </summary>
        public object Value
        {
            get
            {
                object val;

                // Null is sent as DBNull.Value, which is how ADO.NET expects SQL NULL.
                if (_value == null)
                {
                    val = DBNull.Value;
                }
                else
                {
                    val = _value;
                }

                return val;
            }
            set { _value = value; }
        }

        /// <summary>
        ///     The type of the parameter.
        /// </summary>
        public DbType DbType
        {
            get { return _dbType; }
            set { _dbType = value; }
        }
    }
}
