using System.Collections;
using UnityEngine;
using Xunit;

public class QuestionTests
{
    [Fact]
    public void AskShowsTheNativeAlertAndTakesTheClickedAnswer()
    {
        World.Fresh();
        Question question = new GameObject("Question").AddComponent<Question>();
        question.Set2Options("Quit?", "Leave the race?", "Yes", "No");
        question.StartCoroutine(question.Ask());
        HostLoop.RunFrames(3);
        Assert.Equal("Leave the race?", AlertDialog.Current.text);
        Assert.Equal(-1, question.answer);

        AlertDialog.Answer(1);
        HostLoop.RunFrames(1);
        Assert.Equal(1, question.answer);
        Assert.Null(AlertDialog.Current);
    }
}
