namespace VideoOS.Transact.TransactService
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;

    using VideoOS.Transact.Webservice;

    /// <summary>
    /// The TransactWebService interface.
    /// </summary>
    [ServiceContract]
    public interface ITransactWebService
    {
        /// <summary>
        /// The get test msg.
        /// </summary>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        [OperationContract]
        string GetTestMsg();

        /// <summary>
        /// The get sources.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <returns>
        /// The <see cref="List"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        List<WSTransactSource> GetSources(string token);

        /// <summary>
        /// The get source state.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="sourceId">
        /// The source id.
        /// </param>
        /// <returns>
        /// The <see cref="WSTransactSourceState"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        WSTransactSourceState GetSourceState(string token, Guid sourceId);

        /// <summary>
        /// The get live lines.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="sourceId">
        /// The source id.
        /// </param>
        /// <param name="maxLines">
        /// The max lines.
        /// </param>
        /// <returns>
        /// The <see cref="List"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        List<WSTransactLine> GetLiveLines(string token, Guid sourceId, int maxLines);

        /// <summary>
        /// The get lines before.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="sourceId">
        /// The source id.
        /// </param>
        /// <param name="baseTime">
        /// The base time.
        /// </param>
        /// <param name="maxLines">
        /// The max lines.
        /// </param>
        /// <returns>
        /// The <see cref="List"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        List<WSTransactLine> GetLinesBeforeTime(string token, Guid sourceId, DateTime baseTime, int maxLines);

        /// <summary>
        /// The get lines after.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="sourceId">
        /// The source id.
        /// </param>
        /// <param name="baseTime">
        /// The base time.
        /// </param>
        /// <param name="maxLines">
        /// The max lines.
        /// </param>
        /// <returns>
        /// The <see cref="List"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        List<WSTransactLine> GetLinesAfterTime(string token, Guid sourceId, DateTime baseTime, int maxLines);

        /// <summary>
        /// The get lines before.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="sourceId">
        /// The source id.
        /// </param>
        /// <param name="lineId">
        /// The line Id.
        /// </param>
        /// <param name="maxLines">
        /// The max lines.
        /// </param>
        /// <returns>
        /// The <see cref="List"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        List<WSTransactLine> GetLinesBeforeID(string token, Guid sourceId, int lineId, int maxLines);

        /// <summary>
        /// The get lines after.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="sourceId">
        /// The source id.
        /// </param>
        /// <param name="lineId">
        /// The line Id.
        /// </param>
        /// <param name="maxLines">
        /// The max lines.
        /// </param>
        /// <returns>
        /// The <see cref="List"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        List<WSTransactLine> GetLinesAfterID(string token, Guid sourceId, int lineId, int maxLines);

        /// <summary>
        /// The get data.
        /// </summary>
        /// <param name="token">
        /// The token.
        /// </param>
        /// <param name="query">
        /// The query.
        /// </param>
        /// <param name="maxLines">
        /// The max lines.
        /// </param>
        /// <returns>
        /// The <see cref="string"/>.
        /// </returns>
        [OperationContract]
        [FaultContract(typeof(WSTransactFault))]
        string GetData(string token, string query, int maxLines);
    }
}
