{"iap": {"Content": [
{"Id": "diamond_60", "method": 1, "pid": "diamond_60", "icon": "iap_1", "type": 1, "name": "diamond_60", "usd": "0.99", "ntd": "30", "order": 1, "isOpen": 1}
]}}
