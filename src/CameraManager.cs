/*
 * Keeps an orbiting camera for the board: a position that circles the vertical axis at radius from
 * the origin, a height clamped between minHeight and maxHeight, and a look-at target. circleCamera
 * turns angle into X and Z, changeCameraHeight moves Y, and zoomCamera changes radius and scales Y
 * with it. setCameraTarget switches between two saved views: going from a Zero target to a real
 * one stores the overview camera and restores the last focus camera, and going back to Zero does
 * the reverse.
 */
using System;
using Microsoft.Xna.Framework;


namespace DragonChess
{
    class CameraManager
    {
        protected Vector3 currentPosition;
        public Vector3 currentTarget = Vector3.Zero;
        /// <summary>
        /// Start values of radius, zoom and angle match the ones changeToWhiteCamera sets.
        /// </summary>
        float radius = 1299.08651f;
        float zoom = 45.0f;
        float angle = 4.7166986f;
        float minHeight = 75;
        float maxHeight = 2000;

        // vars for board preview
        Vector3 holdCamPos;
        float holdRadius;
        float holdZoom;
        float holdAngle;

        // vars for focus camera
        Vector3 holdFocusCamPos;
        float holdFocusRadius;
        float holdFocusZoom;
        /// <summary>
        /// Marker value: while holdFocusAngle still equals it, no focus view has been stored, so
        /// the first switch to a target leaves the camera where it is.
        /// </summary>
        float holdFocusAngle = -92729.0f;

        // true while the previous target was Zero.
        bool prevZero = true;

        public CameraManager()
        {
            currentPosition.Y = 600;
        }

        public Vector3 getCameraPosition()
        {
            return currentPosition;
        }

        public Vector3 getCameraTarget()
        {
            return currentTarget;
        }

        public void setCameraPosition(Vector3 position)
        {
            currentPosition = position;
        }

        public void changeToBlackCamera()
        {
            radius = 1299.08651f;
            zoom = 45.0f;
            // This angle is about pi away from the white camera's, but currentPosition is set
            // directly here, so X and Z follow angle only once circleCamera runs.
            angle = 1.5756211f;
            currentPosition =new Vector3(4.7892313f, 600.0f, 1.29907776E+3f);
            
        }

        public void changeToWhiteCamera()
        {
            radius = 1299.08651f;
            zoom = 45.0f;
            angle = 4.7166986f;
            currentPosition = new Vector3(4.7166986f, 600.0f, 1.299086512E+3f);
        }

        public void setCameraTarget(Vector3 target)
        {

            // Only changes of kind act: Zero to non-Zero saves the overview settings and restores
            // a stored focus view, and non-Zero to Zero saves the focus settings and restores the
            // overview. Repeated calls with the same kind of target only update currentTarget.
            if (prevZero && !target.Equals(Vector3.Zero))
            {
                holdCamPos = currentPosition;
                holdRadius = radius;
                holdZoom = zoom;
                holdAngle = angle;
                prevZero = false;

                if (holdFocusAngle != -92729.0f)
                {
                    currentPosition = holdFocusCamPos;
                    radius = holdFocusRadius;
                    zoom = holdFocusZoom;
                    angle = holdFocusAngle;
                }
            }
            else if (!prevZero && target.Equals(Vector3.Zero))
            {
                holdFocusCamPos = currentPosition;
                holdFocusRadius = radius;
                holdFocusZoom = zoom;
                holdFocusAngle = angle;
                prevZero = true;

                currentPosition = holdCamPos;
                radius = holdRadius;
                zoom = holdZoom;
                angle = holdAngle;
            }

            currentTarget = target;
        }

        public void circleCamera(float amount)
        {
            angle += amount;
            // Folds angle back into [0, 2pi); % keeps the sign, so a negative result gets 2pi
            // added, e.g. angle 0.1 with amount -0.3 gives -0.2, then about 6.083.
            do
            {
                angle %= MathHelper.TwoPi;
                if (angle < 0)
                {
                    angle += MathHelper.TwoPi;
                }
            } while (angle < 0 || angle >= MathHelper.TwoPi);
            // X and Z are rebuilt from angle and radius around the origin, so a zoom shows up in
            // them only on the next circle step; Y is untouched.
            currentPosition.X = (float)(radius * Math.Cos(angle));
            currentPosition.Z = (float)(radius * Math.Sin(angle));
        }

        public void changeCameraHeight(float amount)
        {
            currentPosition.Y += amount;
            if (currentPosition.Y < minHeight)
            {
                currentPosition.Y = minHeight;
            }
            else if (currentPosition.Y > maxHeight)
            {
                currentPosition.Y = maxHeight;
            }

        }

        public void zoomCamera(float amount)
        {
            // Zooming stops once radius is below 100 going in or above 1800 going out; the check
            // uses the old radius, so one step can end slightly past those limits.
            if (radius < 100 && amount <= 0)
            {
                return;
            }
            else if (radius > 1800 && amount >= 0)
            {
                return;
            }
            float newRadius = radius + amount*30;
            // Y is scaled by the same ratio as radius to keep the viewing slope: radius
            // 1299.08651, Y 600 and amount 1 give radius 1329.08651 and Y about 613.86. If newY
            // leaves the height limits, Y stays put while radius still changes.
            float newY = newRadius * ((float)currentPosition.Y / (float)radius);
            
            if (newY > minHeight && newY < maxHeight) {
                currentPosition.Y = newY;
            }
            radius = newRadius;
        }

        public float getZoom()
        {
            return zoom;
        }

        public Vector3 getCameraFocus()
        {
            // A fixed point on the vertical axis at minHeight, independent of currentTarget.
            return minHeight * Vector3.Up;
        }

        public float getAngle()
        {
            return angle;
        }
    }
}
