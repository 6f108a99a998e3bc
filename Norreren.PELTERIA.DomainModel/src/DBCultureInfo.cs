namespace Norreren.PELTERIA.DomainModel
{
	/// <summary>
	/// Data object that has Info contained in the DBCultureInfo table.
	/// 
	/// </summary>
	public class DBCultureInfo
	{
        /// <summary>
        /// Both values are null until set.
        /// </summary>
        private string m_cultureInfoName;
        private string m_ISOCurrencySymbol;

		public DBCultureInfo()
		{}

		#region Properties
		public string CultureInfoName
		{
			get
			{
				return m_cultureInfoName;
			}
			set
			{
				m_cultureInfoName = value;
			}
		}

		public string CurrencyISO
		{
			get
			{
				return m_ISOCurrencySymbol;
			}
			set
			{
				m_ISOCurrencySymbol = value;
			}
		}
		#endregion Properties
	}
}
