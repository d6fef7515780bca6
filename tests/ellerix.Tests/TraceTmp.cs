using UnityEngine;
using Xunit;
using Xunit.Abstractions;
namespace ellerix.Tests
{
    public class TraceTmp
    {
        readonly ITestOutputHelper o;
        public TraceTmp(ITestOutputHelper o) { this.o = o; }
        [Fact]
        public void Trace()
        {
            Play.Load("Logo");
            SpriteRenderer sr = Play.Find("Logo").GetComponent<SpriteRenderer>();
            for (int i = 0; i < 320; i++)
            {
                Engine.RunFrame();
                GameObject f = Engine.Find("SUB_Fade(Clone)/Fade");
                string fs = f == null ? "-" : f.GetComponent<submit.Fade>().getState() + " a=" + f.GetComponent<UnityEngine.UI.Image>().color.a.ToString("0.00")
                    + " mark=" + (f.transform.Find("Fade") == null ? "gone" : f.transform.Find("Fade").gameObject.activeSelf + " rot=" + f.transform.Find("Fade").localRotation.eulerAngles.z.ToString("0"));
                o.WriteLine(Engine.FrameCount + " " + (sr ? (sr.sprite == null ? "null" : sr.sprite.name) + " a=" + sr.color.a.ToString("0.00") : "logo gone") + " | " + fs + " | game=" + (Engine.Find("Game") != null) + " count=" + PlayerPrefs.GetInt("submit_launch_key_count"));
            }
            foreach (string e in Engine.Errors) o.WriteLine("ERR " + e);
        }
    }
}
