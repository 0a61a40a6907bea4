using System.Data.Linq;

namespace BLLUtilidades
{
  /// <summary>
  /// Derived components share one DataContext, so changes tracked through any of them are saved
  /// together by a single GuardarCambios call.
  /// </summary>
  public class BLLPadre<TipoContexto> where TipoContexto:DataContext 
  {
    /// <summary>
    /// Este es el contexto actual de conexión a la base de datos.
    /// </summary>
    private TipoContexto _Contexto;
    /// <summary>
    /// Este contexto define la persistencia de los objetos BLLPadre o cualquier objeto que deseemos conectar a la base de datos.
    /// </summary>
    public TipoContexto Contexto
    {
      get { return _Contexto; }
      set { _Contexto = value; }
    }
    /// <summary>
    /// Este constructor inicializa el contexto de conexión a la base de datos.
    /// </summary>
    public BLLPadre(TipoContexto contexto)
    {
      Contexto = contexto;
    }
    /// <summary>
    /// Efectua los cambios en la base de datos.
    /// </summary>
    public void GuardarCambios()
    {
      // SubmitChanges writes every pending insert, update and delete tracked by the current
      // context; replacing Contexto first leaves the old context's pending changes unsaved.
      Contexto.SubmitChanges();
    }
  }
}
