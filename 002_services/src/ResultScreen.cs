public class ResultScreen : IScreen
{
}
