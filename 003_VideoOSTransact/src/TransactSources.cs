namespace VideoOS.Transact
{
	using System;
	using System.Collections;
    using System.Collections.Specialized;
	using System.Xml;

    using VideoOS.Transact;

	/// <summary>
	/// TransactSources holds a collection of ITransactSource.
	/// </summary>
	public class TransactSources : MarshalByRefObject, ITransactSources, IList, ICollection, IEnumerable
	{

		/// <summary>
		/// Gets the TransactSource in the given position.
		/// </summary>
		public ITransactSource this[int index]
		{
			get
			{
				return _list[index] as ITransactSource;
			}
		}

		/// <summary>
		/// Gets the TransactSource that has the specified name.
		/// </summary>
		public ITransactSource this[string name]
		{
			get
			{
                return _nameList[name] as ITransactSource;
			}
		}


		/// <summary>
		/// Determines if the specified ececptionEventSource is in the collection.
		/// </summary>
		public bool Contains(ITransactSource source)
		{
			return _list.Contains(source);
		}

		/// <summary>
		/// Returns the index value of the specified ITransactSource.
		/// </summary>
		public int IndexOf(ITransactSource source)
		{
			return _list.IndexOf(source);
		}

        /// <summary>
        /// Returns the index value of the ITransactSource with the specified name.
        /// </summary>
        public int IndexOf(string name)
        {
            return _list.IndexOf(_nameList[name]);
        }



		/// <summary>
		/// Returns the index value of the ITransactSource with the specified id.
		/// </summary>
		public int IndexOf(Guid id)
		{
			int ix = -1;
			for (int i = 0; i < this.Count; i++)
			{
				if (this[i].Id == id)
				{
					ix = i;
					break;
				}
			}
			return ix;
		}


        /// <summary>
        /// Returns the ITransactSource objct with the specified id.
        /// </summary>
        public ITransactSource GetById(Guid id)
        {
            ITransactSource ret = null;
            int index = IndexOf(id);
            if (index >= 0)
                ret = this[index];
            return ret;
        }

        /// <summary>
        /// Returns xml for all the sources
        /// </summary>
        /// <returns>The xml</returns>
        public string ToXml()
        {
            string ret = "";

            try
            {
                XmlDocument xDoc = new XmlDocument();
                XmlElement xSources = xDoc.CreateElement("Sources");

                for (int i = 0; i < this.Count; i++)
                {
                    ITransactSource xSource = this[i];

                    // Add source to XML structure
                    XmlDocumentFragment xDocFragSource = xDoc.CreateDocumentFragment();
                    xDocFragSource.InnerXml = xSource.ToXml();

                    xSources.AppendChild(xDocFragSource);
                }

                // Add strucute to root element
                ret = xSources.OuterXml;
            }
            catch (Exception exc)
            {
                TransactLogger.LogException("Failed to get XML for receipt line", exc);
                ret = "";
            }

            return ret;
        }


		/// <summary>
		/// Adds the ITransactSource value to the end of the list collection.
		/// </summary>
		internal int Add(ITransactSource source)
		{
			
			if (source == null || _nameList.ContainsKey(source.Name))
			{
				throw new ArgumentException();
				
			}

			_nameList[source.Name] = source;
			return _list.Add(source);
		}

		/// <summary>
		/// Removes all ITransactSource objects.
		/// </summary>
		internal void Clear()
		{
			_nameList.Clear();
			_list.Clear();
		}


		/// <summary>
		/// Inserts an ITransactSource value into an arbitrary position in the collection.
		/// </summary>
		internal void Insert(int index, ITransactSource source)
		{
			if (source == null || _nameList.ContainsKey(source.Name))
			{
				throw new ArgumentException();
				
			}

			_nameList[source.Name] = source;
			_list.Insert(index, source);
		}


		/// <summary>
		/// Removes the ITransactSource with the specified object from the list collection.
		/// </summary>
		internal void Remove(ITransactSource source)
		{
			if(source == null)
			{
				return;
			}

			if (_nameList.ContainsKey(source.Name))
			{
				_nameList.Remove(source.Name);
			}

			_list.Remove(source);
		}

        /// <summary>
        /// Removes the ITransactSource at the specified position from the list collection.
        /// </summary>
        internal void RemoveAt(int index)
        {
            ITransactSource source = _list[index] as ITransactSource;
            if (source != null)
                _nameList.Remove(source.Name);
            _list.RemoveAt(index);
        }


		/// <summary>
		/// Adds the ITransactSource value to the end of the list collection.
		/// </summary>
		int IList.Add(object value)
		{
			return this.Add(value as ITransactSource);
		}


		/// <summary>
		/// Removes all ITransactSource objects.
		/// </summary>
		void IList.Clear()
		{
			_nameList.Clear();
			_list.Clear();
		}


		/// <summary>
		/// Determines if the specified ITransactSource value is in the collection.
		/// </summary>
		bool IList.Contains(object value)
		{
			return _list.Contains(value);
		}


		/// <summary>
		/// Returns the index value of the specified ITransactSource.
		/// </summary>
		int IList.IndexOf(object value)
		{
			return _list.IndexOf(value);
		}


		/// <summary>
		/// Inserts an ITransactSource value into an arbitrary position in the collection.
		/// </summary>
		void IList.Insert(int index, object value)
		{
			this.Insert(index, value as ITransactSource);
		}


		/// <summary>
		/// Indicates if the collection has fixed siseze.
		/// </summary>
		bool IList.IsFixedSize
		{
			get
			{
				return false;
			}
		}


		/// <summary>
		/// Indicates if the collection can be modified.
		/// </summary>
		bool IList.IsReadOnly
		{
			get
			{
				return true;
			}
		}


		/// <summary>
		/// Removes the ITransactSource with the specified object from the list collection.
		/// </summary>
		void IList.Remove(object value)
		{
			this.Remove(value as ITransactSource);
		}

		/// <summary>
		/// Removes the ITransactSource at specified position from the list collection.
		/// </summary>
		void IList.RemoveAt(int index)
		{
			this.RemoveAt(index);
		}

		/// <summary>
		/// Gets or sets the value at specified position in list collection.
		/// </summary>
		object IList.this[int index]
		{
			get
			{
				return _list[index];
			}
			set
			{
				throw new System.Exception("The method or operation is not implemented.");
			}
		}


		/// <summary>
		/// Copies the collection of ITransactSource to an existing Array on the specified positions.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			_list.CopyTo(array, index);
		}


		/// <summary>
		/// Returns the number of ITransactSource elements.
		/// </summary>
		public int Count
		{
			get
			{
				return _list.Count;
			}
		}


		/// <summary>
		/// Indicates if the collection is thread-safe.
		/// </summary>
		bool ICollection.IsSynchronized
		{
			get
			{
				return _list.IsSynchronized;
			}
		}


		/// <summary>
		/// Returns an object that can be used to synchronize the collection.
		/// </summary>
		object ICollection.SyncRoot
		{
			get
			{
				return _list.SyncRoot;
			}
		}


		/// <summary>
		/// Returns an Enumerator for all ITransactSource elements.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return _list.GetEnumerator();
		}



        private ArrayList _list = new ArrayList();
        private Hashtable _nameList = CollectionsUtil.CreateCaseInsensitiveHashtable();
	}
}
