{"luckybag": {"Content": [
{"Id": "90001", "content": [{"Type": 0, "Value": "80005", "Tag": "", "Amount": 1, "ValidDays": 0, "TagIcon": 0}]}
]}}
