using System;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.IO;


namespace VideoOS.Transact.Providers.TcpXml
{
	/// <summary>
	/// TcpXmlDataHandler converts raw socket data to an XML document and store it in the database.
	/// </summary>
	internal class TcpXmlDataHandler
	{
		TcpXmlListener _listener;
		TcpXmlDBStore _dbStore;
		internal TcpXmlDataHandler(TcpXmlListener listener)
		{
			_listener = listener;
			_dbStore = new TcpXmlDBStore(_listener);
		}

		private string _data;
		private DateTime _timeStampXml;

		/// <summary>
		/// Converts the raw data to an XML document and store it in the database.
		/// </summary>
		/// <param name="inputData">The raw data from the socket.</param>
		public void HandleInput(byte[] inputData)
		{
			try 
			{
				_data += Encoding.UTF8.GetString(inputData);

				if (_data.Length == 0)
				{					
					return;
				}

				// Make sure Data starts "properly".
				if (! _data.StartsWith("<Transaction>"))
				{
					// If not - try to fix it - else return.
					int pos = _data.IndexOf("<Transaction>");
					if (pos >= 0)
					{
						_data = _data.Remove(0, pos);
					}
					else
					{
						_data = "";
						return;
					}
				}

				string endTag = "</Transaction>";

				// Make sure Data contains an end tag.
				int posEnd = _data.IndexOf(endTag);
				if (posEnd <= 0)
				{
					return; // Return until the end tag is received
				}

				string currentDataString = _data.Substring(0, posEnd + endTag.Length);

				// We have a valid XML document.
				// Set current data to whatever is left of data.
				_data = _data.Substring(posEnd + endTag.Length);

				// Validate the XML against the schema.
				if(ValidXmlDoc(new StringReader(currentDataString)))
				{
					//Store the document in the database
					_dbStore.StoreData(currentDataString, _timeStampXml);
				}
				// A read may bring more than one document: the rest are handled now, not at the next read.
				HandleInput(new byte[0]);
			} 
			catch (Exception e)
			{
				TransactLogger.LogException(e);
			}
		}

		//Whether There is a valid field in the xmlDoc.
		private bool _isValidXml = true;

		private void ValidatingProblemHandler(object sender, ValidationEventArgs e)
		{
			if (e.Severity == XmlSeverityType.Warning || 
				e.Severity == XmlSeverityType.Error)
			{
				_isValidXml = false;
			}
		}

		/// <summary>
		/// Check if the XmlDocument is valid
		/// </summary>
		/// <param name="xml">Xml Document</param>
		/// <returns>true: the xml document is valid; false: the xml document is invalid</returns>
		public bool ValidXmlDoc(StringReader xml)
		{
			if (xml == null)
			{
				return false;
			}

			_isValidXml = true;
		
			//Create a XmlDocument.
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			//Load from the xml string.
			xmlDoc.Load(xml);
			//Bind the schema to the Transaction name and add to xmlDoc.
			xmlDoc.Schemas.Add(String.Empty, "Providers\\TcpXml\\input.xsd");	
			//Compile the schemas	
			xmlDoc.Schemas.Compile();
			ValidationEventHandler eventHandler = new ValidationEventHandler(ValidatingProblemHandler);
			//Validate the xmlDoc against its associated schema.
			xmlDoc.Validate(eventHandler);

			//Get the Timestamp, we are sure there's only one Timestamp node. SelectSingleNode will just get 
			//the first children node
			string xPath = "/Transaction/Timestamp";
			XmlElement xmlEle = xmlDoc.SelectSingleNode(xPath) as XmlElement;
			_timeStampXml = DateTime.Parse(xmlEle.InnerText);

			return _isValidXml;
		}
	}
}
