/*
 * Places a dropped item at an enemy's position and sets its sprite by index. It then tweens the
 * item in a short hop to a random nearby spot. When picked up, it moves the item to the player and
 * hides it once the move ends. Each tween sequence is kept so it can be replayed, and is killed
 * before it is rebuilt.
 */
using UnityEngine;
using DG.Tweening;

public class DropItemObject : MonoBehaviour
{
    Sequence dropItem;
    Sequence getItem;

    [SerializeField]
    SpriteRenderer item;
    [SerializeField]
    Sprite[] itemSprite;

    public void ItemAppear(Vector3 enemyTrf, int spriteNum){
        // Offsets are picked fresh on each drop. For example, an enemy at (3,1) with randomX 2 and
        // randomY -1 lands the item at (5,0).
        float randomX = Random.Range(-5f, 5f);
        float randomY = Random.Range(-2f, 2f);

        transform.position = enemyTrf;

        int index = spriteNum;
        item.sprite = itemSprite[index];

        // Kills any drop tween still running so two sequences never drive the same transform.
        // SetAutoKill(false) keeps the new one alive for Restart.
        dropItem?.Kill();
        // X glides over the full 0.5 s. Y rises 2 units in the first 0.25 s, then an insert at
        // 0.25 s brings it down to the random Y offset.
        dropItem = DOTween.Sequence().SetAutoKill(false)
            .Append(transform.DOMoveX(enemyTrf.x + randomX, 0.5f)).SetEase(Ease.Linear)
            .Join(transform.DOMoveY(enemyTrf.y + 2f, 0.25f)).SetEase(Ease.OutQuart)
            .Insert(0.25f, transform.DOMoveY(enemyTrf.y + randomY, 0.25f).SetEase(Ease.InQuart))
            .AppendCallback(() => {
                // Copies y into z when the hop ends, so an item's depth follows its vertical
                // position.
                transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.y);
            });

        gameObject.SetActive(true);

        dropItem.Restart();
    }

    public void itemDisappear(Vector3 playerTrf){
        // Only horizontal distance sets the duration. For example, a gap of 6 units gives 6/30 =
        // 0.2 s.
        float distance = Mathf.Abs(transform.position.x - playerTrf.x);
        float time = 0.3f;
        float speed = distance / time;

        getItem?.Kill();
        getItem = DOTween.Sequence().SetAutoKill(false)
            .Append(transform.DOMove(new Vector3(playerTrf.x, playerTrf.y, 0f), distance/30)).SetEase(Ease.Linear);


        getItem.Restart();

        // Hides the object after the same time the move takes.
        Invoke("HideObject", distance/30);
    }

    public void HideObject(){
        // Clears any pending hide so a direct call does not leave a second one queued.
        CancelInvoke("HideObject");
        gameObject.SetActive(false);
    }
}
