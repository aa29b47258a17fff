public class iosStr
{
}
