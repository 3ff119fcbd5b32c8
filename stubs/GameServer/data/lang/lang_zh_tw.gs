{
 "lang_zh_tw": {
  "languageCode": "zh_tw",
  "info": "stand-in server text",
  "data": [
   {
    "key": "小提示/001",
    "value": "完成每日任務可以獲得獎勵。"
   },
   {
    "key": "小提示/002",
    "value": "升級武器可以提高火力。"
   },
   {
    "key": "小提示/003",
    "value": "掃蕩券可以快速通過已通關的關卡。"
   },
   {
    "key": "err/C0004",
    "value": "無法連線到伺服器。"
   },
   {
    "key": "err/C0005",
    "value": "登入失敗。"
   },
   {
    "key": "err/C0006",
    "value": "讀取玩家資料失敗。"
   },
   {
    "key": "err/E0001",
    "value": "操作失敗。"
   },
   {
    "key": "err/E0014",
    "value": "貨幣不足。"
   },
   {
    "key": "err/E0047",
    "value": "名稱不符合規定。"
   },
   {
    "key": "err/E0146",
    "value": "改名卡不足。"
   },
   {
    "key": "獲星條件/clear",
    "value": "通關"
   },
   {
    "key": "獲星條件/death",
    "value": "死亡次數不超過 {0}"
   },
   {
    "key": "獲星條件/hp",
    "value": "剩餘血量至少 {0}%"
   }
  ]
 }
}