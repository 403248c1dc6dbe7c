namespace VideoOS.Transact.Providers.GenericXml
{
  using System.Globalization;
  using System.Resources;

  /// <summary>
  /// A strongly-typed resource class, for looking up the strings of Resources.resx.
  /// </summary>
  internal class Resources
  {
    private static ResourceManager resourceMan;

    private Resources()
    {
    }

    /// <summary>
    /// Returns the cached ResourceManager instance used by this class.
    /// </summary>
    internal static ResourceManager ResourceManager
    {
      get
      {
        if (resourceMan == null)
          resourceMan = new ResourceManager("VideoOS.Transact.Providers.GenericXml.Resources", typeof(Resources).Assembly);
        return resourceMan;
      }
    }

    /// <summary>
    /// Looks up a localized string similar to Creating the table of the Generic XML provider in the database failed.
    /// </summary>
    internal static string CreateTableFailed
    {
      get { return ResourceManager.GetString("CreateTableFailed", CultureInfo.CurrentUICulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to Error.
    /// </summary>
    internal static string ErrorCaption
    {
      get { return ResourceManager.GetString("ErrorCaption", CultureInfo.CurrentUICulture); }
    }

    /// <summary>
    /// Looks up a localized string similar to The XSD is not a valid XML schema:.
    /// </summary>
    internal static string InvalidXsdMessage
    {
      get { return ResourceManager.GetString("InvalidXsdMessage", CultureInfo.CurrentUICulture); }
    }
  }
}
