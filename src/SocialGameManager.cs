using UnityEngine;

//공용 소셜 게임 매니저
public class SocialGameManager
{
    protected string MAIN_LEADERBOARD_ID = "YOUR_LEADERBOARD_ID";


    static protected SocialGameManager defaultManager = null;
    static public SocialGameManager DefaultManager
    {
        get
        {
            if (defaultManager == null)
            {
                defaultManager = new SocialGameManager();
                // Activation runs once, when the singleton is first created, so the Social calls
                // below go through the Play Games platform.
                GooglePlayGames.PlayGamesPlatform.Activate();
            }
            return defaultManager;
        }
    }


    protected bool _isSignedIn;
    public bool isSignedIn { get { return _isSignedIn; } }


    public void AutoSignInIfNeed(System.Action<bool> callback)
    {
        //since GPGS library does not handle repeated login attempts, we try a
        //silent login only if we know we were previously logged in
        bool tryAutoLogin = (PlayerPrefs.HasKey("SocialSignIn") && (PlayerPrefs.GetInt("SocialSignIn") > 0));
        // Only the very first launch ever tries a sign-in without a prior success; the key is
        // never cleared, so a declined first attempt is not retried automatically.
        bool tryFirstTime = !PlayerPrefs.HasKey("SocialSignInTry");

        if (tryAutoLogin || tryFirstTime)
        {
            // Recorded before the attempt, so a crash or cancel during sign-in still counts as the
            // first try.
            PlayerPrefs.SetInt("SocialSignInTry", 1);
            PlayerPrefs.Save();
            SignIn(callback);
        }
    }

    //게임의 소셜 그룹에 로그인
    public void SignIn(System.Action<bool> callback)
    {
        // When already signed in the callback is never invoked, so callers must not wait on it.
        if (isSignedIn)
        {
            return;
        }

        Social.localUser.Authenticate((bool success) => 
        {
            _isSignedIn = success;

            //내부 서명
            PlayerPrefs.SetInt("SocialSignIn", (success) ? 1 : 0);
            PlayerPrefs.Save();

            callback(success);
        });
    }

    //게임의 소셜 그룹에서 로그아웃
    public void SignOut()
    {
        //로그아웃 !!
        GooglePlayGames.PlayGamesPlatform.Instance.SignOut();

        _isSignedIn = false;

        //내부 서명
        PlayerPrefs.SetInt("SocialSignIn", 0);
        PlayerPrefs.Save();
    }

    //게임의 소셜 그룹 리더보드에 점수 전송
    public void PostLeaderboard(long score, string board)
    {
        // Scores posted while signed out are dropped, not queued.
        if (isSignedIn)
        {
            // The result is ignored; a failed submission is not retried.
            Social.ReportScore(score, board, (bool success) =>
            {
                //posting finished
                //실패해도 일단 냅둔다...
            });
        }
    }


    //메인 리더보드로 점수 전송
    public void PostMainLeaderboard(long score)
    {
        PostLeaderboard(score, MAIN_LEADERBOARD_ID);
    }


    //메인 리더보드 출력
    public void ShowMainLeaderboard()
    {
        ShowLeaderboard(MAIN_LEADERBOARD_ID);
    }

    //특수 리더보드 출력 
    public void ShowLeaderboard(string board)
    {
        if (isSignedIn)
        {
            GooglePlayGames.PlayGamesPlatform.Instance.ShowLeaderboardUI(board);
        }
    }

    //  모든 리더보드 출력
    public void ShowAllLeaderboards()
    {
        if (isSignedIn)
        {
            Social.ShowLeaderboardUI();
        }
    }
}
