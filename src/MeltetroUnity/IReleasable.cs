using System;

namespace MeltetroUnity
{
  /// <summary>
  /// Interface for releasable objects, i.e. objects that own a resource that can be released.
  /// </summary>
  interface IReleasable
  {
    /// <summary>
    /// Release this object. (Hint: use IDisposable instead). This object will not be usable afterwards.
    /// </summary>
    void Release();
  }
}
