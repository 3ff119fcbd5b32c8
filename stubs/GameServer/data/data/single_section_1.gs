{"single_section_1": {"Content": [
{"Id": "1", "是否開放": true}
]}}
