/*
 * A flying animal that spawns at a random z between -4 and -10 and moves at speed 8. It flaps its
 * wings on a curve with random pauses. When it enters a bird deterrent it turns around, and it
 * keeps moving forward through base.Move the whole time.
 */
using UnityEngine;

public class Bird : Animal, IStrikeable, IPosition
{
    public float wingFlapSpeed;
    bool turnLeft;

    //wing flap logic:
    public Transform leftWing, rightWing;
    public AnimationCurve flapCurve;
    float wingFlapLerpValue;
    float wingFlapPauseCounter;

    public Transform shadow;

    public bool Deviate { get; set; }
    public bool IsAvian => true;

    public override void Spawn(Vector3 startPos, Vector3 eulerDirection, int index)
    {
        base.Spawn(startPos, eulerDirection, index);
        Position = Position.SetZ(Utils.RandomRangeF(-4f, -10f));
        speed = 8;
        shadow.transform.localPosition = new Vector3(0, 0, transform.localPosition.z * -1);
    }
    public override void Move()
    {
       
        if (wingFlapPauseCounter < 0)
        {
            wingFlapLerpValue += Time.deltaTime * wingFlapSpeed;
            leftWing.localEulerAngles = leftWing.localEulerAngles.SetX(flapCurve.Evaluate(wingFlapLerpValue));
            rightWing.localEulerAngles = rightWing.localEulerAngles.SetX(-flapCurve.Evaluate(wingFlapLerpValue));
            // A flap cycle ends once the curve input passes 4. With chance 0.25 a pause of 4 to 16
            // counter units follows, and a new flap speed is drawn that also sets how fast the
            // pause runs down.
            if (wingFlapLerpValue > .25f * 16f)
            {
                wingFlapLerpValue = 0;
                if (Utils.ChanceOccured(0.25f))
                {
                    wingFlapPauseCounter = Utils.RandomRangeF(.25f * 16f, 16f);
                    wingFlapSpeed = Utils.RandomRangeF(2.5f, 5f);
                }
            }
        }
        else
        {
            wingFlapPauseCounter -= Time.deltaTime * wingFlapSpeed;
        }
        if (Deviate == false)
        {
            if (Singleton<EnvironmentController>.Instance.IsPositionInsideBirdDeterent(Position) && Position.z >= -20)
            {
                Deviate = true;
                // The heading is reversed: Direction 90 gives 270, and 300 gives 120. The bird
                // then turns 20 degrees per second in a random direction until it is within 21
                // degrees of that heading, which takes about 8 seconds.
                targetDirection = (Direction + 180) % 360;
                turnLeft = Utils.ChanceOccured(0.5f);
            }
        }
        else if (!Utils.Approximately(Direction, targetDirection,21))
        {
            transform.Rotate(new Vector3(0, 0, turnLeft ? -1 : 1) * 20 * Time.deltaTime);
            // While turning, z drops by 0.01 per second.
            Position = Position.SetZ(Position.z - 0.01f * Time.deltaTime);

        }
        else if (!(Singleton<EnvironmentController>.Instance.IsPositionInsideBirdDeterent(Position) && Position.z >= -20))
        {
            // Deviation clears only once the bird is out of the deterrent or its z is under -20;
            // until then it keeps flying straight on its new heading.
            Deviate = false;
            targetDirection = Direction;
        }

        base.Move();
    }
}
