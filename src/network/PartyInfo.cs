public class PartyInfo
{
}
