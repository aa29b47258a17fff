/*
 * Pairs an id with separate base and bonus item template arrays.
 */
namespace model
{
public sealed class ItemGroup
{
  public int Id;
  public ItemTemplate2[] BaseItems;
  public ItemTemplate2[] BonusItems;
  public ItemGroup()
  {
  }
}

}
