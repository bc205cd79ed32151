/*
 * Opens a tutorial balloon while the hero touches the sign and closes it once contact stops. Parse
 * picks the sign animation from the type property and attaches a child balloon with the tutorial
 * index. CollisionWithHero raises a contact flag and opens the balloon. UpdateTimed closes the
 * balloon when no collision set the flag since the previous update, then clears the flag.
 */
using UnityEngine;

public class TutorialSign : LevelObject
{
    private int m_tutorialId;
    private bool m_collidingWithHero;
    private TutorialSignBalloon m_attachedBalloon;

    public override void Parse(XMLNode node)
    {
        base.Parse(node);
        string animationType = ParseXmlProperty(node, "type");

        string messageId = ParseXmlProperty(node, "tutorialidx");
        // A tutorialidx that is not a whole number in Int16 range throws here.
        m_tutorialId = System.Convert.ToInt16(messageId);

        string animationToLoad = "Sign";

        animationToLoad += animationType;
        StartAnimation(animationToLoad);

        //Do not forget to load the prefab for the balloon
        string balloon = "prefabs/tutorialsignballoon";
        GameObject prefab = (GameObject)Resources.Load(balloon, typeof(GameObject));
        if (prefab == null)
            return;

        GameObject gadgetGO = Instantiate(prefab) as GameObject;
        gadgetGO.transform.parent = transform;
        m_attachedBalloon = gadgetGO.GetComponent<TutorialSignBalloon>();
        m_attachedBalloon.SetTextIndex(m_tutorialId);
    }

    // Use this for initialization
    protected override void Start()
    {
        base.Start();
    }

    // Update is called once per frame
    protected override void UpdateTimed(int delta)
    {
        base.UpdateTimed(delta);

        if (m_attachedBalloon.IsShown())
        {
            if (!m_collidingWithHero)
            {
                Managers.AudioPlayer.PlaySound("tutorialsign_down1");
                m_attachedBalloon.Hide();
            }
        }

        m_collidingWithHero = false;

    }

    public override void CollisionWithHero()
    {
        m_collidingWithHero = true;
        // A balloon already open on another sign blocks this one through the shared static flag.
        if (m_attachedBalloon.IsShown() == false &&
            TutorialSignBalloon.IsOtherBalloonActive() == false)
        {
            Managers.AudioPlayer.PlaySound("tutorialsign_up1");
            m_attachedBalloon.Show();
        }
    }
}
