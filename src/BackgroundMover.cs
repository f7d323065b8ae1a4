/*
 * Scrolls a row of tiled background sprites leftward without end, moving the whole object each
 * LateUpdate and recycling the child that has scrolled off to the right end of the row with a
 * random sprite. The static Active flag pauses every instance at once.
 */
using UnityEngine;

	public sealed class BackgroundInfiniteMover : MonoBehaviour {
		public static bool Active = true;
		public Sprite[] layerTextures;
		int textureShifts = 1;
		private float offset, textureWidth;
		public float speed = 3.0f;
		public bool randomBackgroundBeginning;
		private int nextShiftChild;
		private SpriteRenderer[] spriteRenderers;
		Transform m_Transform;

        void Awake()
        {
            m_Transform = transform;
            // Child 1's local x is taken as one tile width, so children must sit at equal steps
            // from local x zero and there must be at least two.
            textureWidth = m_Transform.GetChild(1).localPosition.x;
            offset = 0;

            // cache our sprites (SpriteRenders)
            spriteRenderers = new SpriteRenderer[m_Transform.childCount];
            for (int i = 0; i < m_Transform.childCount; i++)
            {
                spriteRenderers[i] = m_Transform.GetChild(i).GetComponent<SpriteRenderer>();
            }

            //Random backgroun sprites at the beginning of the game
            if (randomBackgroundBeginning)
            {
                for (int i = 0; i < m_Transform.childCount; i++)
                {
                    spriteRenderers[i].sprite = layerTextures[Random.Range(0, layerTextures.Length)];
                }
            }
        }

        // Update is called once per frame
        void LateUpdate()
        {
            if (!Active) return;
            offset -= speed * Time.deltaTime;

            // At most one child moves per frame; with 3 children, width 10 and scale 1, after 10
            // units child 0 goes from x 0 to 30, and after 20 child 1 goes from 10 to 40.
            if (-offset / (textureWidth * m_Transform.localScale.x) >= textureShifts)
            {
                textureShifts++;
                Transform shiftedChild = m_Transform.GetChild(nextShiftChild);
                int childCount = m_Transform.childCount;
                Vector3 childPosition = shiftedChild.localPosition;
                childPosition.x += childCount * textureWidth;
                shiftedChild.localPosition = childPosition;

                spriteRenderers[nextShiftChild].sprite = layerTextures[Random.Range(0, layerTextures.Length)];
                nextShiftChild = (nextShiftChild + 1) % childCount;
            }

            Vector3 newPosition = m_Transform.position;
            newPosition.x -= speed * Time.deltaTime;

            m_Transform.position = newPosition;
        }
	}
