/*
 * Runs SampleScene through Host.Run, using a TextReader fed from each test's iterator. The host
 * pulls one command at a time, so the asserts between yields run inside ReadLine, after the
 * previous command's frames and before the next command runs. A failing assert throws out of
 * ReadLine and through Run, which fails the test. Play reports whether the host asked for a line
 * past the last command, and a quit prevents that. The helpers look objects up anew on each call
 * in the static scene list, so after a Restart they reach the rebuilt scene.
 */
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

// Each test plays SampleScene through example/'s host and its typed commands, looking at the scene between commands.
public class GameTests
{
    /// <summary>
    /// allRead turns true only when the host asks for a line after the last command.
    /// </summary>
    class Commands(IEnumerable<string> lines) : TextReader
    {
        readonly IEnumerator<string> next = lines.GetEnumerator();
        public bool allRead;
        public override string ReadLine()
        {
            if (next.MoveNext()) return next.Current;
            allRead = true;
            return null;
        }
    }

    // whether the host read every command (and so ran every check between them) before it stopped
    static bool Play(IEnumerable<string> commands)
    {
        var input = new Commands(commands);
        Host.Run(input, TextWriter.Null);
        return input.allRead;
    }

    static AISensor Sensor => GameObject.FindGameObjectWithTag("Watcher").GetComponent<AISensor>();
    static string Text(string name) => GameObject.Find(name).GetComponent<TextMeshProUGUI>().text;
    static Button Answer(string name) => GameObject.Find(name).GetComponent<Button>();
    /// <summary>
    /// Read through the sensor rather than Find, since the stub's Find skips inactive objects and
    /// GameOver starts inactive.
    /// </summary>
    static bool GameOver => Sensor.gameOver.activeSelf;

    [Fact]
    public void PeekingThreeTimes()
    {
        IEnumerable<string> Game()
        {
            foreach (var count in new[] { "Peek Count = 3", "Peek Count = 2", "Peek Count = 1" })
            {
                Assert.Equal(count, Text("LookCount"));
                yield return "press E";
                Assert.True(Sensor.pikabu.enabled);
                yield return "release E";
                Assert.False(Sensor.pikabu.enabled);
                yield return "wait 1";
            }
            Assert.Equal("You can't peek anymore", Text("LookCount"));
            yield return "press E";
            Assert.False(Sensor.pikabu.enabled);
        }
        Assert.True(Play(Game()));
    }

    [Fact]
    public void CaughtPeekingEndsTheGame()
    {
        IEnumerable<string> Game()
        {
            yield return "press E";
            yield return "wait 200";
            Assert.Equal(1, Sensor.detectionBar.fillAmount);
            yield return "release E";
            // The bar stayed full through the first peek, so only this second peek drains it:
            // about 60 frames leave it between 0.5 and 0.7, and 80 more end the game.
            yield return "press E";
            yield return "wait 60";
            Assert.InRange(Sensor.detectionBar.fillAmount, 0.5f, 0.7f);
            Assert.False(GameOver);
            yield return "wait 80";
            Assert.True(GameOver);
            // The clock is frozen after game over, so its text is unchanged 60 frames later.
            var time = Text("TimeText");
            yield return "wait 60";
            Assert.Equal(time, Text("TimeText"));
        }
        Assert.True(Play(Game()));
    }

    [Fact]
    public void FShowsTheAnswerSheet()
    {
        IEnumerable<string> Game()
        {
            yield return "press F";
            Assert.True(Sensor.fillPanel.enabled);
            Assert.All(Sensor.questionPanels, panel => Assert.True(panel.activeSelf));
            Assert.Equal(10, Sensor.questionPanels.Length);
            yield return "release F";
            Assert.False(Sensor.fillPanel.enabled);
            Assert.All(Sensor.questionPanels, panel => Assert.False(panel.activeSelf));
        }
        Assert.True(Play(Game()));
    }

    [Fact]
    public void AnsweringAllTenQuestions()
    {
        IEnumerable<string> Game()
        {
            yield return "press F";
            // Q1B is correct, since 1 % 3 is 1; it is worth 10 points and closes the other two
            // answers.
            yield return "click Q1B";
            Assert.Equal(Color.green, Answer("Q1B").GetComponent<Image>().color);
            Assert.Equal("10   Points", Text("PointText"));
            Assert.False(Answer("Q1A").interactable || Answer("Q1C").interactable);
            // Q2A is wrong because Q2C is right: it turns red, adds no points and still closes the
            // question.
            yield return "click Q2A";
            Assert.Equal(Color.red, Answer("Q2A").GetComponent<Image>().color);
            Assert.Equal("10   Points", Text("PointText"));
            Assert.False(Answer("Q2B").interactable || Answer("Q2C").interactable);
            for (int n = 3; n <= 10; n++)
            {
                Assert.False(GameOver);
                // n % 3 picks each remaining correct letter, so questions 3 to 10 add 80 to the 10
                // from Q1 for 90, and the tenth answer ends the game.
                yield return $"click Q{n}{"ABC"[n % 3]}";
            }
            Assert.True(GameOver);
            Assert.Equal("90   Points", Text("PointText"));
        }
        Assert.True(Play(Game()));
    }

    [Fact]
    public void TimeRunningOutEndsTheGame()
    {
        IEnumerable<string> Game()
        {
            // The host has already run one frame, so the 120 seconds show as 01:59.
            Assert.Equal("01:59", Text("TimeText"));
            yield return "wait 60";
            Assert.Equal("01:58", Text("TimeText"));
            // With the first frame, 1 + 60 + 7000 = 7061 frames is about 117.68 seconds of the
            // 120, leaving 2.32, shown as 00:02; 200 more frames pass zero.
            yield return "wait 7000";
            Assert.Equal("00:02", Text("TimeText"));
            Assert.False(GameOver);
            yield return "wait 200";
            Assert.Equal("00:00", Text("TimeText"));
            Assert.True(GameOver);
        }
        Assert.True(Play(Game()));
    }

    [Fact]
    public void StopMusicRestartAndQuit()
    {
        IEnumerable<string> Game()
        {
            yield return "click StopMusic";
            Assert.False(Sensor.gameMusic.enabled);
            yield return "press F";
            yield return "click Q1B";
            yield return "press E";
            yield return "release E";
            // 7200 frames is the whole 120-second clock, which ends the game so Restart becomes
            // clickable; the checks after the click show the scene built anew.
            yield return "wait 7200";
            yield return "click Restart";
            Assert.False(GameOver);
            Assert.Equal(1, Time.timeScale);
            Assert.Equal("01:59", Text("TimeText"));
            Assert.Equal("0   Points", Text("PointText"));
            Assert.Equal("Peek Count = 3", Text("LookCount"));
            Assert.True(Answer("Q1B").interactable);
            yield return "wait 7200";
            yield return "click Quit";
        }
        // Quit stops the host before it asks for another line, so the reader is never exhausted
        // and Play returns false.
        Assert.False(Play(Game()));
    }

    [Fact]
    public void TheEnemyPatrolsTheGroundAndHeadsForThePlayerOnE()
    {
        IEnumerable<string> Game()
        {
            var enemy = GameObject.Find("Enemy").transform;
            var agent = enemy.GetComponent<NavMeshAgent>();
            // desks under the whole patrol range, outside the ground layer, and the enemy at the ground's corner
            new GameObject("Desks").AddComponent<Collider>().size = new Vector3(100, 1, 100);
            enemy.position = new Vector3(30, 1, 30);
            for (int frame = 0; frame < 600; frame++)
            {
                var (from, before) = (enemy.position, agent.destination);
                yield return "wait 1";
                if (agent.destination is not Vector3 to) continue;
                if (!to.Equals(before))
                {
                    // A new destination must lie on the 60 by 60 ground and within the patrol
                    // range of 15 of the enemy's current position; an unchanged one must be nearer
                    // than a frame before.
                    Assert.True(System.Math.Abs(to.x) <= 30 && System.Math.Abs(to.z) <= 30, $"{to} is off the ground");
                    Assert.True(System.Math.Abs(to.x - enemy.position.x) <= 15 && System.Math.Abs(to.z - enemy.position.z) <= 15, $"{to} is out of range");
                }
                else Assert.True(Vector3.Distance(enemy.position, to) < Vector3.Distance(from, to));
            }
            // Waits, at most 600 frames, until the enemy is heading to a point at least 10 away,
            // and only then presses E.
            for (int frame = 0; frame < 600 && (agent.destination is not Vector3 point || Vector3.Distance(enemy.position, point) < 10); frame++)
                yield return "wait 1";
            yield return "press E";
            yield return "wait 1";
            Assert.Equal(GameObject.Find("Player").transform.position, agent.destination);
        }
        Assert.True(Play(Game()));
    }

    [Fact]
    public void TheCameraFollowsItsPoint()
    {
        IEnumerable<string> Game()
        {
            var point = GameObject.Find("Head").transform;
            point.position = new Vector3(2, 1.5f, 3);
            yield return "wait 1";
            Assert.Equal(point.position, GameObject.Find("Camera").transform.position);
        }
        Assert.True(Play(Game()));
    }

    [Fact]
    public void TheTeacherSeesAheadOnlyAndTheBarRefillsToFullWhileUnseen()
    {
        IEnumerable<string> Game()
        {
            var teacher = Sensor.transform;
            var player = GameObject.Find("Player");
            Assert.False(Sensor.IsInSight(player));
            teacher.rotation = Quaternion.LookRotation(player.transform.position - teacher.position);
            Assert.True(Sensor.IsInSight(player));
            // Facing the player from (0, 1, 4) is yaw 180, so 150 is 30 degrees off and in sight,
            // while 135 is 45 off and not; the sight angle lies between the two.
            teacher.rotation = Quaternion.Euler(0, 180 - 30, 0);
            Assert.True(Sensor.IsInSight(player));
            teacher.rotation = Quaternion.Euler(0, 180 - 45, 0);
            Assert.False(Sensor.IsInSight(player));

            teacher.rotation = Quaternion.Euler(0, 180, 0);
            yield return "press E";
            yield return "wait 50";
            float drained = Sensor.detectionBar.fillAmount;
            Assert.True(drained < 1);
            // Yaw 90 is 90 degrees off the player and out of sight, so the bar rises again and
            // within 210 frames is back at exactly 1, the most Image allows.
            teacher.rotation = Quaternion.Euler(0, 90, 0);
            yield return "wait 10";
            Assert.True(Sensor.detectionBar.fillAmount > drained);
            yield return "wait 200";
            Assert.Equal(1, Sensor.detectionBar.fillAmount);
        }
        Assert.True(Play(Game()));
    }
}
