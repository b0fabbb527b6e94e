/*
 * Each call returns a new WordProxy as the reporting system.
 */
namespace WordProxyInf
{
  public static class WordProxyFactory
  {
    public static IReportingSystem CreateInstance()
    {
      return new WordProxy();
    }
  }
}
