using Xunit;

public class SignInTests
{
    [Fact]
    public void SignInReachesTheCityWithTheProfile()
    {
        Play.Fresh();
        Play.Account("tomsmith", "secret123");

        Play.SignIn("tomsmith", "secret123");

        Assert.Contains("guiCashValueText: 25", Host.Show());
        Assert.Equal(1, MyGeneralVarsContainer.myGender);
    }
}
