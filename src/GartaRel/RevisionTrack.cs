/*
 * Serializable holder for a count and a key string with a default text.
 */
using System;

namespace GartaRel {
  [Serializable]
  public class RevisionTrack {
    public int count;
    public string key = "Revision = $Revision$";
  }
}
