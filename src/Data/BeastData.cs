/*
 * Pairs a beast identity with a level; displayName reads through to the identity, so the identity
 * must be set.
 */
namespace BeastBreaker.Data
{
  public class BeastData
  {
    public BeastIdentity identity;
    public int level;

    public string displayName => identity.displayName;
    
    public BeastData(BeastIdentity identity, int level)
    {
      this.identity = identity;
      this.level = level;
    }
  }
}
