/*
 * A configuration object whose writer returns the very list assigned to WriterBasis, with no copy,
 * while reading raw pages is left to the base class.
 */
using Common.Library;

using System;
using System.Collections.Generic;

namespace IxvoNix.Core.ConcreteModels.Other
{
  public class FetcherHelper : ConfigurationObject
  {
    #region Overrides
    public override Type Type { get => type; }
    #endregion

    #region Properties
    private Type type = typeof(FetcherHelper);
    private List<byte[]> writerBasis;
    public List<byte[]> WriterBasis
    {
      get => writerBasis;
      set => SetProperty(ref writerBasis, value);
    }
    #endregion

    #region Constructors
    public FetcherHelper(string _header, int _ID, ConfigurationObject _parent) : base(_header, _ID, _parent) { }
    #endregion
    #region Methods
    public override void Translate(List<byte[]> raw)
    {
      base.Translate(raw);
    }
    public override List<byte[]> Translate()
    {
      return writerBasis;
    }
    #endregion
  }
}
